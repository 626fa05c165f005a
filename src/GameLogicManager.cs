/*
 * Persistent game-logic manager. On startup it loads the bundled asset list from Resources,
 * indexes it by name and then broadcasts StartComplete. Each frame it maps the back key to the
 * shared undo stack or the exit scene. It also resolves and downloads product pictures, shows
 * timed tip panels and detects touches over UI. ClearProject tears the project down through the
 * pool, panel, undo and resource managers.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class GameLogicManager : Manager
{
    /// <summary>
    /// Looks the manager up on the facade on every read; nothing is cached here.
    /// </summary>
    public static GameLogicManager Ins
    {
        get
        {
            return AppFacade.Instance.GetManager<GameLogicManager>();
        }
    }
    /// <summary>
    /// Set when a touch starts over UI, so IsTouchOnUI can report one more true after the touch
    /// moves off the UI.
    /// </summary>
    bool isOnUI = false;
    //保存所有的AssetData数据
    Dictionary<string, AssetData> m_allAssetsDic = new Dictionary<string, AssetData>();

    private void Awake()
    {
        // Keeps the manager alive across scene loads.
        DontDestroyOnLoad(this);
        Application.targetFrameRate = AppConst.GameFrameRate;
        //清除本地缓存
        Caching.ClearCache();

    }


    private void Start()
    {
        // Resources.Load takes a path without an extension, so ".json" is removed from
        // LocalFileName first.
        string fileData = AppConst.LocalFileName.Replace(".json", "");
        TextAsset txtAsset = Resources.Load<TextAsset>(fileData);//加载Json文件
        if (txtAsset == null)
        {
            Debug.Log("加载数据失败: " + fileData);
            return;
        }
        Debug.Log("加载到的数据: " + txtAsset.text);
        // StartComplete is sent only after every entry is in m_allAssetsDic; if the file is
        // missing, it is never sent.
        StartCoroutine(ParseDataToDic(txtAsset.text, () =>
        {
            SendMessage("StartComplete");
        }));


    }

    private void Update()
    {
       
        // On Android, Escape also reports the back button. With undo entries it pops one;
        // otherwise it loads the exit scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //按下手机上的返回键时；
            //进入退出框架界面

            //StupUndoManager撤销队列中的消息都会触发关闭效果
            if (Singleton<StupUndoManager>.Instance.GetStupCount() > 0)
            {
                Singleton<StupUndoManager>.Instance.StupUndo();// 取消栈顶的操作
            }
            else
            {
                SceneManager.LoadScene(AppConst.ExitScene); //退出当前工程框架
            }
        }
    }


    /// <summary>
    /// 获取AssetBundle包中每个的信息（bundleInfos.txt）,返回AssetData的结构体数据，然后用AssetBundle来加载实例化
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public AssetData GetAssetData(string assetName)
    {
        AssetData assetData;
        m_allAssetsDic.TryGetValue(assetName, out assetData);//TryGetvalue==根据关键字查看是否能取得的值===
        // Missing keys and entries with an empty Name both give null plus a warning, so callers
        // must check the result.
        if (assetData == null || string.IsNullOrEmpty(assetData.Name))
        {
            Debug.LogWarning("当前资源数据为空====" + assetName);
            return null;
        }
        else
        {
            return assetData;
        }
    }


    public void CheckHaveAssetData(string assetName)
    {
        if (m_allAssetsDic.ContainsKey(assetName))
        {
            Debug.Log("包括当前数据===" + m_allAssetsDic[assetName].Path);
        }
        else
        {
            Debug.Log("不包括当前数据===="+assetName);
        }
    }

    /// <summary>
    /// 通过url获取本地Json资源
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="callBack"></param>
    public void GetLocalData(string filePath, Action<string> callBack)
    {
        StartCoroutine(LoadingLocalData(filePath, callBack));
    }

    IEnumerator LoadingLocalData(string path,Action<string> func)
    {
        Debug.Log("加载文件路径: " + path);
        WWW www = new WWW(path);
        yield return www;
        // Errors are only logged: the callback still runs, one frame later, with whatever text the
        // WWW holds.
        if (www.error != null)
        {
            Debug.Log("出错===" + www.error);
        }
        yield return null;

        if (func != null)
        {
            func(www.text);
        }
        www.Dispose();
  
    }

    /// <summary>
    /// 解析数据添加到灵活字典的列表中
    /// </summary>
    /// <param name="result"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    IEnumerator ParseDataToDic(string result, Action callback)
    {
        // A null string ends the coroutine early without calling callback. Otherwise the
        // dictionary is cleared first, so a second parse replaces rather than merges, and a
        // repeated Name makes Add throw.
        if (result == null)
        {
            yield break;
        }
        m_allAssetsDic.Clear();
        AllAssetDatas resDatas = ParseData.ParseJsonDate<AllAssetDatas>(result);//json字符串==转（自己结构体）
        if (resDatas.AssetDatas.Length > 0)
        {
            for (int i = 0; i < resDatas.AssetDatas.Length; i++)
            {
                m_allAssetsDic.Add(resDatas.AssetDatas[i].Name, resDatas.AssetDatas[i]);
            }
        }

        yield return null;
        if (callback != null)
            callback();
    }


    /// <summary>
    /// 将一个图片的全局路径转换为Texture2D纹理类型
    /// </summary>
    /// <param name="picUrl">Pic URL.</param>
    /// <param name="filePath">File path.</param>
    /// <param name="callback">Callback.</param>
    public void ThreadLoadPicture(string picUrl,string filePath, Action<string, Texture2D> callback)
    {
        // StoreRequestPicture reports the local file path, or the string "false" on failure. On
        // success the path goes to NetMgr to build the Texture2D. On failure the callback gets
        // "request_error" and a null texture, and a tip is shown.
        AppManager.Ins.StoreRequestPicture(GetTexturePath(picUrl), (localUrl) =>
       {
            if (!"false".Equals(localUrl))
                {
                    NetMgr.ThreadLoadLocalPicture(localUrl, callback);
                }
                else
                {
                    Debug.Log("图片下载失败");
                    callback("request_error", null);
                   
                    ShowMessageTip("请求异常，请稍后尝试！");
                }
       });
    }

    /// <summary>
    /// Examples: a value containing "http" is returned as is, while "image/a.png" and "a.png" both
    /// become picUrl + "image/a.png". The test is Contains, so "image" anywhere in the path skips
    /// the added folder.
    /// </summary>
    public string GetTexturePath(string picPath)
    {
        //去掉拼接http，去掉内部压缩
        //存后台更改路径
        if (picPath.Contains("http"))
        {
            return picPath;
        }
        if (picPath.Contains("image"))
        {
            return AppConst.picUrl + picPath;
        }
        else
        {
            return AppConst.picUrl + "image/" + picPath;
        }
    }


    /// <summary>
    /// 点击UI==屏蔽input.GetTouch(i).phase == TouchPhase.Stationary==
    /// </summary>
    /// <returns></returns>
    public bool IsTouchOnUI()
    {

        // On phones the first touch is tested against the EventSystem; on other platforms the
        // mouse pointer is tested.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    isOnUI = true;
                    return true;
                }
            }
            //在手指移开屏幕的那一帧判断
            if (Input.touchCount > 0 && isOnUI)
            {
                isOnUI = false;
                return true;
            }
            return false;
        }
        else
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// 显示提示
    /// </summary>
    /// <param name="noteTxt"></param>
    public void ShowMessageTip(string noteTxt)
    {
        StartCoroutine(_ShowMessageTip(noteTxt));
    }

    IEnumerator _ShowMessageTip(string noteTxt)
    {
        // The panel is opened before the text is sent over the InfoTip message, and it is hidden
        // again after 1.5 seconds.
        PanelMgr.OpenPanel("InfoTipPanel");
        MessageCenter.SendMessage(PanelMessageType.InfoTip.ToString(), new KeyValuesUpdate(null, noteTxt));
        yield return new WaitForSeconds(1.5f);
        PanelMgr.HideOrReturnPanel("InfoTipPanel");
    }

    /// <summary>
    /// 将截取的图片名进行去除
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="picName">将图片名.</param>
    public string SubPictureName(string picName)
    {
        // Example: "a/b/c.png" gives "c.png"; with no slash, the whole name is returned.
        int precisePicName = picName.LastIndexOf('/');
        return picName.Substring(precisePicName + 1);
    }

    /// <summary>
    /// 清理工程，并切换入口界面
    /// </summary>
    public void ClearProject(Action func = null)
    {
        //同时清空对象池中的内容
        ObjectPoolMgr.RemoveAllPool();
        //清空所有的界面
        PanelMgr.ClearAllPanel();
        //清空撤销消息
        Singleton<StupUndoManager>.Instance.ClearStupStack();
        //清空所有的管理器
        ResMgr.Clear(() =>
        {
            // Memory is cleared and func is called only when ResMgr reports that its clear is
            // done, after the pools, panels and undo stack have been emptied.
            Util.ClearMemory();
            if (func != null)
            {
                func();
            }
        });
    }

    private void OnDestroy()
    {
        // Removes every MessageCenter listener, not just this manager's.
        MessageCenter.ClearAllMsgListener();
    }
}
