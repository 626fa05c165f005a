/*
 * Bridges Unity and the hosting Android activity. Each outgoing request goes through
 * UnityPlayer.currentActivity with AndroidJavaObject.Call, and replies come back through the
 * public callback methods such as RequestSceneNameCallBack, RequestPicCallback,
 * RequestTexturesCallback and ShowPanoramaFunc. Entering a scene runs in this order: the
 * "StartComplete" message, then GotoProjectScene, then the native scene name, which is stored
 * before "EnterScenes" loads. Picture replies find their callback by path key in a dictionary.
 * Texture replies find theirs by arrival order in a queue.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using static MessageCenter;

public class ScanMainAppManager : Base
{
    /// <summary>
    /// Set in Awake, so it holds whichever instance awoke most recently.
    /// </summary>
    public static ScanMainAppManager Ins;

    public string TargetSceneName
    {
        get;
        set;
    }
    /// <summary>
    /// Static, so it outlives scene loads. RequestSceneNameCallBack sets it, and BackToNative or
    /// PanoraErrorBackToNative clear it.
    /// </summary>
    public static bool IsBackNative
    {
        get;
        set;
    }

    private void Awake()
    {
        Ins = this;
        // Paired with the removals in OnDestroy, which pass the same method groups so the handlers
        // can be matched and removed.
        this.ReceiveMessage("StartComplete", StartCompleteJumpSceneCallBack);
        this.ReceiveMessage("StoreRequestPamora", StoreRequestPanorCallBack);
    }
    private void OnDestroy()
    {
        // Drops pending picture callbacks, so a reply arriving after this finds no key and is
        // ignored.
        StorePictureDic.Clear();
        this.RemoveMessage("StartComplete", StartCompleteJumpSceneCallBack);
        this.RemoveMessage("StoreRequestPamora", StoreRequestPanorCallBack);
    }
    void StartCompleteJumpSceneCallBack(KeyValuesUpdate kv)
    {
        Debug.Log("跳转场景");
        GotoProjectScene();
    }
    void StoreRequestPanorCallBack(KeyValuesUpdate kv)
    {
        Debug.Log("请求全景信息");
        if (kv != null)
        {
            // kv.Values must hold a boxed int, or the cast throws. A null kv falls through to the
            // request that takes no id.
            int pid = (int)kv.Values;
            Debug.Log("id: " + pid);
            StoreRequestPanoramaInfo(pid);
        }
        else
        {
            StoreRequestPanoramaInfo();
        }
    }

    /// <summary>
    /// 进入场景
    /// </summary>
    public void GotoProjectScene()
    {
        Debug.Log("这里是安卓设备");
        // Builds and disposes the Java class and activity handles on every call, so this only
        // works in an Android player.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestSceneName");
            }
        }
    }

    #region game engine to native interface

    /// <summary>
    /// 请求需要加载的场景名称
    /// </summary>
    [DllImport("__Internal")]
    private static extern void RequestSceneName();

    /// <summary>
    /// 断开连接
    /// </summary>
    [DllImport("__Internal")]
    static extern void BackFromUnity();
    /// <summary>
    /// 请求促销信息
    /// </summary>
    [DllImport("__Internal")]
    static extern void RequestTextures(string textureType);
    /// <summary>
    /// 请求图片
    /// </summary>
    [DllImport("__Internal")]
    static extern void RequestPicture(string picPath);
    /// <summary>
    /// 请求全景信息
    /// </summary>
    [DllImport("__Internal")]
    static extern void RequestPanoramaInfo();
    /// <summary>
    /// 请求全景信息
    /// </summary>
    [DllImport("__Internal")]
    static extern void RequestPanoramaInfo(int id);
    /// <summary>
    /// 进入导购商品列表界面
    /// </summary>
    [DllImport("__Internal")]
    static extern void RequestStoreInfo();

    #endregion

    /// <summary>
    /// Game Engine to Native-Platform and Native-Platform CallBack Engine
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    public void RequestSceneNameCallBack(string sceneName)
    {
        // A null name or the literal "false" counts as a native failure and leaves all state
        // unchanged.
        if (sceneName == null || sceneName.Equals("false"))
        {
            Debug.Log("场景信息错误");
            return;
        }
        // Kept so IShowPanorama can wait until this scene is active before it delivers panorama
        // data.
        TargetSceneName = sceneName;
        Debug.Log("跳转场景====="+ TargetSceneName);
        IsBackNative = true;
        AsynLoadScene("EnterScenes");
    }

    /// <summary>
    /// 从游戏世界到原生世界
    /// </summary>
    public void BackToNative()
    {
        Debug.Log("从Unity返回");
        PanelMaskManager.Instance.OpenGreyMaskPanel();//弹出一个面板话，弹出后在返回到原生时调用接口关闭这个面板，避免玩家多点造成资料存储不正确
        Debug.Log("这里是安卓设备");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("BackFromUnity");
            }
        }
        // Cleared after the native call, so a later PanoraErrorBackToNative will not load
        // "ExitScenes" again.
        IsBackNative = false;  
    }

    #region unity scen mgr
    public void AsynLoadScene(string sceneName)
    {
        StartCoroutine(IEAsyncLoadScene(sceneName));
    }
    #endregion
    IEnumerator IEAsyncLoadScene(string sceneName)
    {
        AsyncOperation currScene = SceneManager.LoadSceneAsync(sceneName);
        // Polls once at the end of each frame until loading reports done.
        while (!currScene.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        if (currScene.isDone)
        {
            currScene.allowSceneActivation = true;
        }
    }
    /// <summary>
    /// unity to native to show message.
    /// </summary>
    /// <param name="msg">Message.</param>
    /// <param name="duration">Duration.</param>
    public void ShowToast(string msg, int duration)
    {
        Debug.Log("这里是安卓设备 + Show Toast");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The duration is given in seconds and sent in milliseconds, so 3 becomes 3000.
                jo.Call("showToast", msg, 1000 * duration);
            }
        }
    }

    #region pahramo PICTURE
    /// <summary>
    /// Maps a requested picture path to the callback waiting for its result. Entries stay until
    /// OnDestroy.
    /// </summary>
    Dictionary<string, Action<string>> StorePictureDic = new Dictionary<string, Action<string>>();
    /// <summary>
    /// 请求store端图片
    /// </summary>
    /// <param name="picPath"></param>
    /// <param name="PicAction"></param>
    public void StoreRequestPicture(string picPath, Action<string> PicAction)
    {
        // A repeated path replaces the earlier callback, so only the latest requester for that
        // path receives the reply.
        if (StorePictureDic.ContainsKey(picPath))
        {
            StorePictureDic[picPath] = PicAction;
        }
        else
        {
            StorePictureDic.Add(picPath, PicAction);
        }

        Debug.Log("这里是安卓设备");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestPicture", picPath);
            }
        }
    }
    public void RequestPicCallback(string result)
    {
        Debug.Log("请求的信息为==" + result);
        // The reply JSON gives key_url, which selects the callback, and result_url, which is
        // passed to it. The entry is not removed, so later replies for the same path reach the
        // same callback.
        RequestPic_Date pic = ParseData.ParseJsonDate<RequestPic_Date>(result);
        if (StorePictureDic.ContainsKey(pic.key_url))
        {
            StorePictureDic[pic.key_url](pic.result_url);
        }
    }
    #endregion

    #region 全景相关
    /// <summary>
    /// Store to Server 请求全景信息
    /// </summary>
    public void StoreRequestPanoramaInfo()
    {
        Debug.Log("这里是安卓设备 + 请求全景信息");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestPanoramaInfo");
            }
        }
    }
    /// <summary>
    /// Store to Server 请求全景信息
    /// </summary>
    public void StoreRequestPanoramaInfo(int panorid)
    {
        Debug.Log("这里是安卓设备 + 请求全景信息");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestPanoramaInfo", panorid);
            }
        }
    }
    #endregion

    #region 导购商品相关
    /// <summary>
    /// 进入导购商品列表界面
    /// </summary>
    public void GotoStoreActivity()
    {
        Debug.Log("这里是安卓设备 + 点击进入商品列表界面");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestStoreInfo");
            }
        }
    }
    #endregion

    #region 促销
    /// <summary>
    /// 请求促销信息
    /// </summary>
    public void StoreRequestTextures(string textureType, Action<string> callback)
    {
        // Enqueued before the native call. Replies are matched only by order, not by textureType,
        // so two requests for "a" and then "b" expect their replies in that same order.
        TextureInfoQueue.Enqueue(callback);

        Debug.Log("这里是安卓设备 + 请求促销信息");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestTextures", textureType);
            }
        }
    }
    /// <summary>
    /// FIFO of pending texture callbacks, filled by StoreRequestTextures and drained one per reply.
    /// </summary>
    Queue<Action<string>> TextureInfoQueue = new Queue<Action<string>>();
    public void RequestTexturesCallback(string result)
    {
        Debug.Log("Textures 请求的信息为==" + result);
        // A reply that arrives with no pending callback is dropped.
        if(TextureInfoQueue.Count > 0)
        {
            Action<string> callback = TextureInfoQueue.Dequeue();

            callback(result);
        }
    }

    #endregion

    #region unity to native 从原生获得信息

    /// <summary>
    /// 显示全景
    /// </summary>
    /// <param name="panoData"> 全景数据 </param>
    public void ShowPanoramaFunc(string panoData)
    {
        if (TargetSceneName == null)
        {
            Debug.Log("Target Scene Null");
            return;
        }

        // Stopping by string name works only because the coroutine is started by string. It ends
        // any earlier wait, so only the latest panoData is delivered.
        StopCoroutine("IShowPanorama");
        StartCoroutine("IShowPanorama", panoData);
    }
    IEnumerator IShowPanorama(string data)
    {
        Debug.Log("显示全景");
        while (true)
        {
            // Checks every second frame. If the target scene never becomes active, the loop runs
            // until it is stopped or this object is destroyed.
            yield return null;
            yield return null;
            // Ordinal comparison, so the scene name must match exactly, including case.
            if (SceneManager.GetActiveScene().name.Equals(TargetSceneName, StringComparison.Ordinal))
            {
                // Posts the raw panorama data under the ShowPanorama name to the "PanoramaMessage"
                // channel once the target scene is active.
                SendMessage("PanoramaMessage", MessName.ShowPanorama.ToString(), data);
                yield break;
            }
        }
    }
    #endregion

    // unity to native(exit to native platform)
    public void PanoraErrorBackToNative()
    {
        // The wait panel is hidden on every call. "ExitScenes" loads only while IsBackNative is
        // still set, and the flag is cleared first so a repeated error does not load it twice.
        PanelMgr.HideOrReturnPanel("LoadWaitpanel");
        if (IsBackNative)
        {
            IsBackNative = false;
            AsynLoadScene("ExitScenes");
        }
    }
}
