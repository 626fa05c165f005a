/*
 * Base for street direction arrow panels, holding their arrow type, click callback and click data.
 */
using UnityEngine;

public class StreetDirArrowBase : PanelBase
{
    public DirArrowType ArrowType = DirArrowType.North;

    //回掉函数
    protected System.Action<object> clickFunc;
    protected object data;
}
