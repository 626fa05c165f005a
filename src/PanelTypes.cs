using UnityEngine;

/// <summary>
/// UI创建类型，下面都是无限制可叠加，除非明确规定某个面板互斥。
/// </summary>
public enum PanelCreatType
{
    //常规窗口（需算1个）
    Normal = 1,
    //弹出窗口（需算4个）
    PopUp = 4,
    //全屏窗口（需算15个，比如遮罩窗口）
    Mask = 15,
}

/// <summary>
/// UI窗口显示类型
/// </summary>
public enum PanelShowType
{
    /// <summary>
    /// 隐藏其他界面,或被其他窗口隐藏
    /// </summary>
    Normal,
    /// <summary>
    /// 可以与其他窗口叠加显示
    /// </summary>
    CanToStack,
    /// <summary>
    /// 隐藏其他界面
    /// </summary>
    HideOther,
}
