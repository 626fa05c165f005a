using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;


public class AppManager : Base {
    public static AppManager Ins = null;

    //ios静态函数------------------------------------
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void RequestSceneName();  //请求场景名称
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void BackFromUnity();  //返回到原生界面
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void RequestTextures(string textureType); //请求促销信息
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void RequestPicture(string picPath);  //请求图片（轮播图，侧边栏）
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void RequestPanoramaInfo(); //请求全景信息
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void RequestPanoramaInfo(int id); //浏览全景信息
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void RequestStoreInfo(string storeID); //请求店铺信息
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void RequestProductDetailInfo(string productID); //请求商品信息
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void ShowNativeGoodsDetailInfo(string productID); //本地跳转商品详情界面

    private Dictionary<string, Action<string>> StorePictureDic = new Dictionary<string, Action<string>>();
    private Queue<System.Action<string>> TextureInfoQueue = new Queue<Action<string>>();

    public string TargetSceneName { get; set; }

    public static bool IsBackNative { get; set; } //等待展厅返回
    public bool IsCanRuning { get; set; }         //防止多次触发
    public bool IsChangeSceneDown { get; set; }

    //Android没有静态方法
    //----------------------------------------------
    void Awake() {
        Ins = this;
        IsCanRuning = true;
        IsChangeSceneDown = true; //初始默认加载成功

        //跳转场景函数的注册
        this.ReceiveMessage("StartComplete", StartCompleteJumpSceneCallBack);
        this.ReceiveMessage("StoreRequestPamora", StoreRequestPanorCallBack);
    }
    //移除监听
    void OnDestroy()
    {
        this.StorePictureDic.Clear();
        this.RemoveMessage("StartComplete", StartCompleteJumpSceneCallBack);
        this.RemoveMessage("StoreRequestPamora", StoreRequestPanorCallBack);
    }

    //初始完成跳转场景
    void StartCompleteJumpSceneCallBack(KeyValuesUpdate kv)
    {
        Debug.Log("跳转场景");
        GotoProjectScene();
    }
    //请求全景
    void StoreRequestPanorCallBack(KeyValuesUpdate kv)
    {
        Debug.Log("请求全景信息");
        if (kv != null)
        {
            int value = (int)kv.Values;
            Debug.Log("id: " + value);
            StoreRequestPanoramaInfo(value);
        }
        else
        {
            StoreRequestPanoramaInfo();
        }
    }


    public void GotoProjectScene()
    {
#if UNITY_ANDROID
        Debug.Log("这里是安卓设备");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestSceneName");
            }
        }
#endif
#if UNITY_IOS
        RequestSceneName();  //请求场景名字
#endif
    }

    public void RequestSceneNameCallBack(string sceneName)
    {
        if (sceneName == null || "false".Equals(sceneName))
        {
            Debug.Log("场景信息错误");
            return;
        }

        TargetSceneName = sceneName;        //获取当前的场景名字
        Debug.Log("跳转场景====="+TargetSceneName);
        IsBackNative = true;
        IsChangeSceneDown = false;
        AsynLoadScene("EnterScenes");
    }

    public void BackToNative()
    {
        Debug.Log("从Unity返回");
        PanelMaskManager.Instance.OpenGreyMaskPanel();
        IsCanRuning = true;
#if UNITY_ANDROID
        Debug.Log("这里是安卓设备");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("BackFromUnity");
            }
        }
#endif
#if UNITY_IOS
        BackFromUnity();    //回到原生界面
#endif
        IsBackNative = false;
    }

    public void AsynLoadScene(string sceneName)
    {
        StartCoroutine(IEAsyncLoadScene(sceneName));
    }

    IEnumerator IEAsyncLoadScene(string sceneName)
    {
        AsyncOperation currScene = SceneManager.LoadSceneAsync(sceneName);
        while (!currScene.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        if (currScene.isDone)
        {
            currScene.allowSceneActivation = true;
            if (TargetSceneName != null)
            {
                if (SceneManager.GetActiveScene().name.Equals(TargetSceneName, StringComparison.Ordinal))
                {
                    IsChangeSceneDown = true;
                    Debug.Log("跳转目标场景成功=== " + TargetSceneName);
                }
            }          
        }
    }

    public void ShowToast(string msg, int duration)
    {
#if UNITY_ANDROID
        Debug.Log("这里是安卓设备 + Show Toast");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("showToast", msg, duration * 1000);
            }
        }
#endif
    }


    //请求加载图片
    public void StoreRequestPicture(string picPath, Action<string> PicAction)
    {

        if (this.StorePictureDic.ContainsKey(picPath))
        {
            this.StorePictureDic[picPath] = PicAction;
        }
        else
        {
            this.StorePictureDic.Add(picPath, PicAction);
        }

#if UNITY_ANDROID
        Debug.Log("这里是安卓设备");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestPicture", picPath);
            }
        }
#endif
#if UNITY_IOS
        RequestPicture(picPath);
#endif
    }
    //请求加载图片回调
    public void RequestPicCallback(string result)
    {
        Debug.Log("请求的信息为==" + result);
        RequestPic_Date rcd = ParseData.ParseJsonDate<RequestPic_Date>(result);
        if (StorePictureDic.ContainsKey(rcd.key_url))
        {
       
            StorePictureDic[rcd.key_url](rcd.result_url);
        }
    }

    //请求全景信息
    public void StoreRequestPanoramaInfo()
    {
        Debug.Log("这里是安卓设备 + 请求全景信息");
#if UNITY_ANDROID
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestPanoramaInfo");
            }
        }
#endif
#if UNITY_IOS
        RequestPanoramaInfo();
#endif
    }

    //请求全景信息
    public void StoreRequestPanoramaInfo(int panorid)
    {
        Debug.Log("这里是安卓设备 + 请求全景信息");
#if UNITY_ANDROID
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestPanoramaInfo", panorid);
            }
        }
#endif
#if UNITY_IOS
        RequestPanoramaInfo(panorid);
#endif
    }

    //跳转到店铺详情活动
    public void GotoStoreActivity(string storeId)
    {
        Debug.Log("跳转到店铺id: " + storeId);
        Debug.Log("android + 进入店铺详情");
#if UNITY_ANDROID
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestStoreInfo", storeId);
            }
        }
#endif
#if UNITY_IOS
        RequestStoreInfo(storeId);
#endif
    }

    //请求商品详情
    public void StoreRequestProductDetailInfo(string product_id)
    {
        Debug.Log("android + 请求商品详情");
#if UNITY_ANDROID
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestProductDetailInfo", product_id);
            }
        }
#endif
#if UNITY_IOS
        RequestProductDetailInfo(product_id);
#endif
    }

    //显示本地商品信息
    public void StoreShowNativeProductDetailInfo(string product_id)
    {
        Debug.Log("android + 跳转商品详情界面");
#if UNITY_ANDROID
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ShowNativeGoodsDetailInfo", product_id);
            }
        }
#endif
#if UNITY_IOS
        ShowNativeGoodsDetailInfo(product_id);
#endif
    }
    //商品详情回调
    public void RequestProductDetailInfoCallBack(string result)
    {
        if (result == null || "false".Equals(result))
        {
            Debug.Log("商品详情信息错误");
            return;
        }

        SendMessage("ProductDetailInfoCallBack", null, result);
    }


    //请求促销信息
    public void StoreRequestTextures(string textureType, Action<string> callback)
    {
        TextureInfoQueue.Enqueue(callback);
        Debug.Log("这里是安卓设备 + 请求促销信息");
#if UNITY_ANDROID
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("RequestTextures", textureType);
            }
        }
#endif
#if UNITY_IOS
        RequestTextures(textureType);
#endif
    }
    //请求促销信息回调
    public void RequestTexturesCallback(string result)
    {
        Debug.Log("Textures 请求的信息为==" + result);
        if (TextureInfoQueue.Count > 0)
        {
            TextureInfoQueue.Dequeue()(result);
        }
    }

    //----------------------载入全景图片----------------------//
    public void ShowPanoramaFunc(string panoData)
    {
        if (IsCanRuning)
        {
            if (TargetSceneName == null)
            {
                Debug.Log("Target Scene Null");
                return;
            }
            IsCanRuning = false;
            StopCoroutine("ILoadedScene");
            StartCoroutine("ILoadedScene", panoData);
        }
    }

    //----------------------载入商品信息----------------------//
    public void ShowProductFunc(string info)
    {
        if (IsCanRuning)
        {
            if (TargetSceneName == null)
            {
                Debug.Log("Target Scene Null");
                return;
            }
            IsCanRuning = false;
            StopCoroutine("ILoadedScene");
            StartCoroutine("ILoadedScene", info);
        }
    }

    //----------------------载入场景成功后，等待接收数据----------------------//
    IEnumerator ILoadedScene(string data)
    {
        Debug.Log("显示全景");
        while (true)
        {
            yield return null;
            yield return null;
            if (IsChangeSceneDown)
            {
                if (SceneManager.GetActiveScene().name.Equals(TargetSceneName, StringComparison.Ordinal))
                {
                    Debug.Log("跳转场景成功===" + TargetSceneName);
                    SendMessage("LoadedScene", null, data);
                    yield break;
                }
            }
        }
    }


    //----------------------------错误返回提示-----------------------//

    public void ErrorBackToNative()
    {
        PanelMgr.HideOrReturnPanel(GameCommonConst.LoadWaitpanel);
        if (IsBackNative)
        {
            IsBackNative = false;
            AsynLoadScene("ExitScenes");
        }
    }

    //带参数的错误返回提示
    public void ErrorBackToNative(string message, int duration)
    {
        ShowToast(message, duration);
        if (IsBackNative)
        {
            IsBackNative = false;
            StartCoroutine(OnBackToNative(duration));
        }
    }

    private IEnumerator OnBackToNative(int duration)
    {
        yield return new WaitForSeconds(duration);
        yield return null;
        PanelMgr.HideOrReturnPanel(GameCommonConst.LoadWaitpanel);
        SceneManager.LoadScene("ExitScenes");
    }
}
