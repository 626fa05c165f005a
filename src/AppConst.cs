/*
 * Settings shared across the framework: build flags, frame rate, local file and bundle naming,
 * socket settings and server base paths.
 */
using UnityEngine;

public class AppConst
{
    //工程安装包中所必须的参数

    public const bool UpdateMode = false;				        //是否更新资源
    public const bool DebugMode = false;                        //调试模式 - UpdateMode模式下生效
    public const bool AssetBundle = true;                       //AssetBundle模式加载
    public const int TimerInterval = 1;
    /// <summary>
    /// Applied as Application.targetFrameRate in GameLogicManager.Awake.
    /// </summary>
    public const int GameFrameRate = 30;                        //游戏帧频
    /// <summary>
    /// Unlike the const entries, this and the socket settings are static fields, so code can change
    /// them at runtime.
    /// </summary>
    public static string UserId = string.Empty;                 //用户ID
    public const string AppName = "EVBEREL_PJ";                     //应用程序名

    public const string LuaTempDir = "Lua/";

    public const string ExitScene = "ExitScenes";               //退出界面
    public const string EnterScene = "EnterScenes";             //进入界面



    public static int SocketPort = 8500;                            //Socket服务器端口号不指定0-65535之间一个具体端口号，会自动分配一个可用端口号
    public static string SocketAddress = "127.0.0.1";               //本机IP是127.0.0.1||192.168.1.38

    /// <summary>
    /// GameLogicManager strips the .json extension before Resources.Load, so the file must sit in a
    /// Resources folder under this name.
    /// </summary>
    public const string LocalFileName = "EvberelLocalFiles.json";      //本地外网动态资源文件Json
    public const string AssetRootPath = "ResourcesBundle";          //资源包
    public const string AssetNameExtend = "AssetsBundle";           //资源包后缀
    public const string ExtName = ".unity3d";                       //资源包后缀.ab
    public const string AssetDir = "StreamingAssets";               //assetBundle包存放在沙盒中的文件夹名

    //服务器资源路径
    public const string TestUrl = "http://192.168.1.215/opencart/tmp/v1.0.0/EVBEREL_MRAsset/";
    public const string AssetUrl = "http://api.store.example/unity3d/EVBEREL_MRAsset/";
    //服务器数据请求资源路径
    public const string Url = "http://api.store.example/index.php";
    /// <summary>
    /// GetTexturePath appends relative picture paths directly to this value, so it has to end with
    /// a slash.
    /// </summary>
    public const string picUrl = "http://api.store.example/";
}
