/// <summary>
/// String keys for messages and panel names; the two message values match the literal names
/// AppManager listens for in Awake.
/// </summary>
public class GameCommonConst
{
    #region Message
    //初始化完成
    public const string StartComplete = "StartComplete";
    public const string StoreRequestPamora = "StoreRequestPamora";
    #endregion

    #region Panel
    public const string InfoTipPanel = "InfoTipPanel";
    public const string LoadWaitpanel = "LoadWaitpanel";
    public const string HintMobileNetPanel = "HintMobileNetPanel";
    public const string DetailProductPointRoot = "DetailProductPointRoot";  //现场详情页面的根节点名字
    public const string PanelRootCanvas = "PanelRootCanvas";

    #endregion
}
