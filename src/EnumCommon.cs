/// <summary>
/// Shared enums for arrow directions, asset platforms, panorama data kinds, message names, panel
/// message kinds and point directions.
/// </summary>
public enum DirArrowType
{
    East,
    Western,
    South,
    North,
}

public enum AssetPlatform
{
    Windows,
    Android,
    IOS,
}

/// <summary>
/// The explicit 0 for None makes Path, Group, Street and Store equal 1 to 4, the same digits
/// StartTest puts in front of its panorama strings.
/// </summary>
public enum PanorDataType
{
    None = 0,
    Path,//Panorama/Path
    Group,//Panorama/Group
    Street,//Panorama/Street
    Store,//Panorama/Store
}

public enum MessName
{
    AppManager,
    ShowPanorama,
    ShowProduct,
}

public enum PanelMessageType
{
    PromotionData,
    SinglePromotionData,
    ShowPointData,
    IntroData,
    StorePanelData,
    InfoTip,
    PicComPlete,
    ClickItem,
    PointCoord,
    ShowStorePanel,
    FlashLight,
    PanoramaBack,
    DownLoadPicComplete,
    ShootTexture,
    ShowCardPanel,
    MeunOptions,
    PreTurningPage,
    NextTurningPage,
    ExitSceneEvent
}

public enum PointDirection
{
    None,
    LeftUp,
    LeftDown,
    RightUp,
    RightDown,
}
