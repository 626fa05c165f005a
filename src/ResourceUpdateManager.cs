/*
 * Syncs locally stored asset bundles with a remote asset list, then calls the callback held in the
 * AssetListInfo given to CheckUpdateAsset. Without a network it loads the saved list file instead,
 * or loads ExitScenes if no such file exists. With a network four steps run in order through
 * nested callbacks. They download, save and parse the list into allAssetData, compare each listed
 * file's MD5 to fill needDownloadFiles, wait for consent on mobile data, then download. Any
 * failure shows a toast and loads ExitScenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;


public class ResourceUpdateManager : Manager
{

    /// <summary>
    /// Keyed by AssetData.Name; each parse of a list file replaces it with a new dictionary.
    /// </summary>
    private Dictionary<string, AssetData> allAssetData = new Dictionary<string, AssetData>();


    /// <summary>
    /// Relative paths (Path/ABName) that are missing locally or whose MD5 differs; filled by
    /// OnCheckUpdateAsset and consumed by IEUpdateFile.
    /// </summary>
    private List<string> needDownloadFiles = new List<string>();

    /// <summary>
    /// Local paths reported by successful download callbacks; its count tells when every download
    /// has answered.
    /// </summary>
    private List<string> successDownLoadFiles = new List<string>();

    private string url;
    private AssetListInfo m_ListInfo;

    //當用戶可在非wifi環境更新資源時 設該屬性為true
    public bool IsCanUpdateAsset { get; set; }


    public ResourceUpdateManager()
    {
    }

    /// <summary>
    /// 检测资源更新
    /// </summary>
    /// <param name="listinfo"></param>
    public void CheckUpdateAsset(AssetListInfo listinfo)
    {
        // Starting at true means OnCheckNetState only waits when it finds a mobile data
        // connection.
        m_ListInfo = listinfo;
        IsCanUpdateAsset = true;


        if (!Util.NetAvailable)
        {
            OnInitNoInternet();
            return;
        }

        // Each step starts the next from its callback, so allAssetData is filled before the MD5
        // check, and needDownloadFiles is complete before the network check and the downloads.
        StartCoroutine(OnGetAssetListFile(() =>
            {
                OnCheckUpdateAsset(() =>
                    {
                        StartCoroutine(OnCheckNetState(() => { StartCoroutine(IEUpdateFile(() =>
                                { 
                                    if (m_ListInfo.func != null)
                                    { 
                                        m_ListInfo.func();
                                    }
                                }

                            )); }));
                    }

                );
            }
            ));
    }

    public void OnInitNoInternet()
    {
        // Stops any update steps still running before falling back to the local list.
        StopAllCoroutines();

        //加载失败 现没有网络 那么判断本地资源数据状态

        string filePath = Util.DataPath + m_ListInfo.path + "/" + m_ListInfo.name;

        // This is the list file that OnGetAssetListFile saved on an earlier run that had a
        // network.
        if(File.Exists(filePath))
        {
            //加载本地资源对比数据
            GetLocalData(filePath,()=>
            {
                if (m_ListInfo.func != null)
                {
                    m_ListInfo.func();
                }
            });
        }
     else
        {
            GameMgr.ShowMessageTip("请检查网络!!");
            AppManager.Ins.AsynLoadScene("ExitScenes");

        }
    }

    public void Release()
    {
        allAssetData.Clear();
        needDownloadFiles.Clear();
        successDownLoadFiles.Clear();
    }

    #region 更新流程 

    /// <summary>
    /// 获取远程资源数据文件 并做缓存 用于更新其他资源
    /// </summary>
    /// <param name="func"></param>
    /// <returns></returns>
    IEnumerator OnGetAssetListFile(Action func)
    {
        // A 14-digit timestamp is appended as ?v= so each request URL differs and a cached older
        // list is not returned.
        string random = DateTime.Now.ToString("yyyyMMddHHmmss");
        url = GetDownAssetPath();

        //URl地址
        Debug.Log("获取下载地址===" + url);

        string listUrl = url + m_ListInfo.path + "/" + m_ListInfo.name + "?v=" + random;
        Debug.Log("UpdateList----->>" + listUrl);

        WWW www = new WWW(listUrl);

        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            OnUpdateFailed(listUrl);
            yield break;
        }

        string listLocalPath = Util.DataPath + m_ListInfo.path;
        Debug.Log("localList----->>" + listLocalPath);
        if (!Directory.Exists(listLocalPath)) //if it doesn't, create it
        {
            Debug.Log("创建本地路径===");
            Directory.CreateDirectory(listLocalPath);
        }

        listLocalPath = listLocalPath + "/" + m_ListInfo.name;

        // The raw bytes are kept under DataPath so a later start without a network can read the
        // same list.
        File.WriteAllBytes(listLocalPath, www.bytes);
        string fileInfo = www.text;

        //读取网络获取服务器端数据  判断本地无资源文件  则下载资源
        allAssetData.Clear();

        allAssetData = ParseLocalData(fileInfo);

        yield return new WaitForEndOfFrame();
        if (func != null) func();
    }

    void OnCheckUpdateAsset(Action func)
    {
        //先清除需要更新文件列表
        needDownloadFiles.Clear();

        foreach (var item in allAssetData)
        {
            // f is relative to both the download base URL and DataPath; Path "ui" and ABName
            // "main.ab" give "ui/main.ab".
            string f = item.Value.Path + "/" + item.Value.ABName;

            //读取本地文件信息
            string path = (Util.DataPath + f).Trim();
            // Entries whose resolved path falls outside DataPath, for example through "..", are
            // skipped and never downloaded.
            if (!IsUnderDataPath(path))
            {
                Debug.LogWarning("资源路径无效====" + f);
                continue;
            }
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                //如果没有该目录 则创建
                Directory.CreateDirectory(dir);
            }
            //检查本地文件是否正确
            bool canUpdate = !File.Exists(path);

            // An existing file is hashed with Util.md5file and the string is compared
            // case-sensitively with the list's ABMD5; only a mismatch queues it.
            if (!canUpdate)
            {
                int fileLength = 0;
                string nMD5Str = item.Value.ABMD5;
                string locMd5str = Util.md5file(path, ref fileLength);
                canUpdate = !nMD5Str.Equals(locMd5str);

                //文件验证错误先删除本地文件再更新
                if (canUpdate)
                {
                    File.Delete(path);
                }
            }
            if (canUpdate)
            {
                needDownloadFiles.Add(f);
            }
        }

        if (func != null) func();
    }

    IEnumerator OnCheckNetState(Action func)
    {
        // With nothing to download the callback runs at once and no network prompt appears.
        if (needDownloadFiles.Count <= 0)
        {
            func();
            yield break;
        }
        // On mobile data the flag is cleared and a panel is opened; the loop below then checks
        // once per frame until something sets IsCanUpdateAsset back to true through its public
        // setter.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            IsCanUpdateAsset = false;
            PanelMgr.OpenPanel("HintMobileNetPanel");

        }

        //等待用戶做出是否更新的選擇
        while (!IsCanUpdateAsset)
        {
            Debug.Log("等待确认" + IsCanUpdateAsset);
            yield return null;
        }

        yield return null;
        if (func != null) func();
    }

    IEnumerator IEUpdateFile(Action func)
    {
        //从成功下载的文件中删除相应已存在的记录
        successDownLoadFiles.Clear();
        int failedCount = 0;
        if (needDownloadFiles.Count > 0)
        {
            for (int i = 0; i < needDownloadFiles.Count; i++)
            {
                string fileUrl = GetDownAssetPath() + needDownloadFiles[i];
                string localfile = (Util.DataPath + needDownloadFiles[i]).Trim();

                // All downloads start at once; their callbacks add successes to
                // successDownLoadFiles and count failures in the captured failedCount.
                NetMgr.DownLoadAsset(fileUrl, localfile, (result, path) =>
                {
                    if (result == NetWorkManager.REQUEST_SUCCESS) successDownLoadFiles.Add(path);
                    else failedCount++;
                });
            }
        }

        yield return null;
        // Done only once every download has answered; a failed one exits through OnUpdateFailed.
        while (successDownLoadFiles.Count + failedCount < needDownloadFiles.Count)
        {
            yield return null;
        }
        // One failure is enough to abort: needDownloadFiles is left unchanged and the callback is
        // not called.
        if (failedCount > 0)
        {
            OnUpdateFailed(GetDownAssetPath());
            yield break;
        }
        Debug.Log("更新完成 ");
        needDownloadFiles.Clear();
        if (func != null) func();
    }


    //更新失败 则退出游戏
    void OnUpdateFailed(string file)
    {

        Debug.Log("下载失败===" + file);

        // The same toast and scene change follow a failed list download, a failed local list load
        // and failed asset downloads.
        AppManager.Ins.ShowToast("下载失败!!", 1);

        //出错误表现 退出游戏
        AppManager.Ins.AsynLoadScene("ExitScenes");
    }

    /// <summary>
    /// Both paths are resolved to absolute form and the file must lie strictly below the root. With
    /// DataPath /d/data/, /d/data/ui/a.ab passes, while /d/data/../x.ab resolves to /d/x.ab and
    /// fails, as does the root itself. An empty DataPath means the current directory.
    /// </summary>
    private static bool IsUnderDataPath(string path)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(Util.DataPath) ? "." : Util.DataPath);
        string full = Path.GetFullPath(path);
        return full.Length > root.Length && full.StartsWith(root, StringComparison.Ordinal);
    }

    bool CheckLocalFile(string resPath)
    {
        FileInfo lFile = new FileInfo(resPath);
        if (null != lFile && lFile.Exists)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取资源数据
    /// </summary>
    /// <returns></returns>
    public AssetData GetAssetData(string assetName)
    {
        AssetData data;
        allAssetData.TryGetValue(assetName, out data);

        // Null is returned, with a warning, both for an unknown name and for an entry whose Name
        // is empty.
        if (data == null || string.IsNullOrEmpty(data.Name))
        {
            Debug.LogWarning("当前资源数据为空====" + assetName);
            return null;
        }
        return data;
    }

    /// <summary>
    /// 检查是否存在资源数据
    /// </summary>
    /// <param name="assetName">Asset name.</param>
    public void CheckHaveAssetData(string assetName)
    {
        if (allAssetData.ContainsKey(assetName))
        {
            Debug.Log("包括当前数据===" + allAssetData[assetName].Path);
        }
        else
        {
            Debug.Log("不包括当前数据====" + assetName);
        }
    }

    /// <summary>
    /// 加载本地数据到字典中
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <param name="callBack">Call back.</param>
    public void GetLocalData(string filePath, Action callBack)
    {
        //判断当前平台
        if (!filePath.Contains("file://"))
        {
            filePath = Util.GetLoadDataPath(filePath);
        }
        Debug.Log("获取本地数据====" + filePath);

        //加载文件内容   并解析数据
        StartCoroutine(LoadingLocalData(filePath, callBack));
    }

    IEnumerator LoadingLocalData(string path, Action func)
    {
        WWW package = new WWW(path);
        yield return package;

        // A failed read is treated like a failed download and ends in ExitScenes.
        if (package.error != null)
        {
            Debug.Log("出错===" + package.error);
            OnUpdateFailed(path);
            yield break;
        }
        Debug.Log("加载到的数据====" + package.text);
        yield return null;

        //解析数据到字典中
        allAssetData = ParseLocalData(package.text);

        if (func != null)
        {
            func();
        }
    }

    Dictionary<string, AssetData> ParseLocalData(string data)
    {
        Dictionary<string, AssetData> result = new Dictionary<string, AssetData>();

        // Dictionary.Add throws on two entries with the same Name, so names in the list must be
        // unique.
        AllAssetDatas resDatas = ParseData.ParseJsonDate<AllAssetDatas>(data);
        //反序列化
        if (resDatas.AssetDatas.Length > 0)
        {
            for (int i = 0; i < resDatas.AssetDatas.Length; i++)
            {
                result.Add(resDatas.AssetDatas[i].Name, resDatas.AssetDatas[i]);
            }
        }
        return result;
    }
    #endregion

    /// <summary>
    /// 获取资源更新地址
    /// </summary>
    /// <returns></returns>
    public string GetDownAssetPath()
    {
        string url = string.Empty;
        url = "http://assets.example/unity3d/GameAsset/";

        // A platform folder is added to the base URL: the Windows editor and Android both use the
        // Android folder, iPhone uses the iOS folder, and any other platform gets the base URL
        // alone.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            url = url + AssetPlatform.Android + "/";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            url = url + AssetPlatform.Android + "/";
           
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            url = url + AssetPlatform.IOS + "/";
            Debug.Log("ios 地址 : " + url);

        }
        return url;
    }

    /// <summary>
    /// Fills allAssetData in place rather than replacing it, waits one frame and then calls back; a
    /// null result does nothing.
    /// </summary>
    private IEnumerator ParseDataToDic(string result, Action callback)
    {
        if (result == null) yield break;
        allAssetData.Clear();
        AllAssetDatas resDatas = ParseData.ParseJsonDate<AllAssetDatas>(result);
        //反序列化
        if (resDatas.AssetDatas.Length > 0)
        {
            for (int i = 0; i < resDatas.AssetDatas.Length; i++)
            {
                allAssetData.Add(resDatas.AssetDatas[i].Name, resDatas.AssetDatas[i]);
            }
        }
        yield return null;
        if (callback != null) callback();
        Debug.Log("解析完成==");
    }
}
