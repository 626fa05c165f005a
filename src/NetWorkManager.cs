using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetWorkManager : Manager
{
    /// <summary>
    /// Format used when a cached picture name has no known extension, so the name gets .png
    /// appended.
    /// </summary>
    private string addSuffix = "{0}.png";
    /// <summary>
    /// Matched with Contains, so an extension anywhere in the last path segment counts.
    /// </summary>
    private string[] picSuffixs = new string[] { ".JPG", ".jpg", ".png", "jpeg" };
    public static NetWorkManager Ins{ get { return AppFacade.Instance.GetManager<NetWorkManager>(); } }

    /// <summary>
    /// Shared by all downloads: holds finished local paths and REQUEST_ERROR markers followed by
    /// the failed path, and each waiting coroutine removes its own entry.
    /// </summary>
    private List<string> m_successDownLoadFiles = new List<string>();

    /// <summary>
    /// Seconds allowed for a request or download before it is reported as REQUEST_OVER_TIME.
    /// </summary>
    private const int OVER_TIME = 10;
    public const string REQUEST_SUCCESS = "request_success";
    public const string REQUEST_ERROR = "request_error";
    public const string REQUEST_OVER_TIME = "requet_over_time";
    public const string REQUEST_ERROR_MESSAGE = "请求异常，请稍后尝试！";
    public const string REQUEST_OVER_TIME_MESSAGE = "请求超时，请稍后尝试！";

    public void HttpRequest(HttpWriter httpWriter, Action<string> callback)
    {   
        StartCoroutine(HttpPosRequest(httpWriter, callback));
    }

    /// <summary>
    /// StopAllCoroutines also ends the downloads and picture loads started by this component, and
    /// their callbacks are then never called.
    /// </summary>
    public void StopRequest()
    {
        Debug.Log("Stop request");
        StopAllCoroutines();
    }

    private IEnumerator HttpPosRequest(HttpWriter httpWriter, Action<string> callback)
    {
        string url = httpWriter.GetServerUrl();
        DateTime start = DateTime.Now;

        HttpPackge httpPackge = new HttpPackge();
        httpPackge.actionFunc = callback;
        // _isGet selects a plain GET; otherwise the request is posted with wwwForm.
        httpPackge.WWWObject = httpWriter._isGet ? new WWW(url) : new WWW(url, httpWriter.wwwForm);

        yield return httpPackge.WWWObject;
        // Time is measured only after the WWW finishes, so a slow response is still awaited to the
        // end and is then marked over time.
        HttpRequestOverTime(httpPackge, start);
        OnHttpRespond(httpPackge, callback);
    }

    /// <summary>
    /// Duration makes the difference non-negative. A request that took 12 s exceeds 10 and sets
    /// IsOverTime; one of exactly 10 s does not.
    /// </summary>
    private void HttpRequestOverTime(HttpPackge httpPackge, DateTime start)
    {
        TimeSpan startTime = new TimeSpan(start.Ticks);
        TimeSpan overTime = new TimeSpan(System.DateTime.Now.Ticks);
        TimeSpan timeSpan = overTime.Subtract(startTime).Duration();
        if (timeSpan.TotalSeconds > NetWorkManager.OVER_TIME)
        {
            httpPackge.IsOverTime = true;
        }
    }

    private void OnHttpRespond(HttpPackge packge, Action<string> func)
    {
        // An error wins over a timeout, and only a request with neither passes its response text
        // to the callback.
        if (packge.error != null)
        {
            Debug.Log("请求失败===" + packge.error);
            func(REQUEST_ERROR);
        }
        else if (packge.IsOverTime)
        {
            Debug.Log("请求链接超时");
            func(REQUEST_OVER_TIME);
        }
        else
        {
            func(packge.WWWObject.text);
        }
    }

    #region 3DModel
    /// <summary>
    /// w下载资源文件
    /// </summary>
    /// <param name="www"></param>
    /// <param name="callback"></param>
    public void WWWDownLoad(WWW www, Action<string, WWW> callback)
    {
        StartCoroutine(OnWWWDownLoad(www, callback));
    }

    /// <summary>
    /// Same flow as HttpPosRequest but with a WWW built by the caller. On success the WWW itself is
    /// passed on; on error or timeout the callback gets null.
    /// </summary>
    public IEnumerator OnWWWDownLoad(WWW www, Action<string, WWW> callback)
    {
        DateTime start = DateTime.Now;
        HttpPackge httpPackge = new HttpPackge();
        httpPackge.picFunc = callback;
        httpPackge.WWWObject = www;

        yield return httpPackge.WWWObject;
        HttpRequestOverTime(httpPackge, start);
        WWWRespond(httpPackge, callback);
    }

    private void WWWRespond(HttpPackge packge, Action<string, WWW> func)
    {
        if (packge.error != null)
        {
            Debug.Log("请求失败===" + packge.error);
            func(REQUEST_ERROR, null);
        }
        else if (packge.IsOverTime)
        {
            Debug.Log("请求链接超时");
            func(REQUEST_OVER_TIME, null);
        }
        else
        {
            func(NetWorkManager.REQUEST_SUCCESS, packge.WWWObject);
        }
    }
    #endregion

    #region 下载资源

    public void DownLoadAsset(string url, string localpath,Action<string,string> func)
    {
        StartCoroutine(OnLoadAsset(url,localpath,func));
    }

    IEnumerator OnLoadAsset(string Url, string localPath, Action<string, string> func)
    {
        Debug.Log("DownLoadPath =====" + Url);

        // The target folder must exist before the worker writes to localPath.
        string path = System.IO.Path.GetDirectoryName(localPath);
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        // An entry left by an earlier download of this path that timed out is not this one's.
        m_successDownLoadFiles.Remove(localPath);
        m_successDownLoadFiles.Remove(REQUEST_ERROR + localPath);

        DateTime start = DateTime.Now;
        object[] param = new object[] { Url, localPath };
        ThreadEvent ev = new ThreadEvent();
        ev.Key = "UpdateDownLoad";
        ev.evParams.AddRange(param);
        // ThreadDownAsset runs when the worker reports back, and its result reaches this coroutine
        // only through m_successDownLoadFiles.
        ThreadMgr.AddEvent(ev, ThreadDownAsset);
        yield return null;

        Debug.Log("判断是否下载完成===" + localPath);

        // Loops until the worker has added localPath, checking for an error or timeout after every
        // two frames.
        while (!IsDownComplete(localPath))
        {
            yield return null;
            yield return null;

            // The error marker carries the failed path, so only that download reports it.
            if (m_successDownLoadFiles.Contains(REQUEST_ERROR + localPath))
            {
                Debug.Log("下载资源失败====");
                func(REQUEST_ERROR, null);
                m_successDownLoadFiles.Remove(REQUEST_ERROR + localPath);

                if (System.IO.File.Exists(localPath))
                {
                    Debug.Log("下载资源失败====删除文件" + localPath);
                    System.IO.File.Delete(localPath);
                }
                yield break;
            }
            
            // Measured from before the hand-off, so the whole download shares the 10 s limit; any
            // partly written file is deleted.
            if (DownLoadOverTime(start))
            {
                Debug.Log("下载资源超时====");
                func(REQUEST_OVER_TIME, null);

                if (System.IO.File.Exists(localPath))
                {
                    Debug.Log("下载资源失败====删除文件" + localPath);
                    System.IO.File.Delete(localPath);
                }
                yield break;
            }
        }
        yield return new WaitForEndOfFrame();

        // Removing the entry lets a later download to the same path wait again instead of
        // finishing at once.
        m_successDownLoadFiles.Remove(localPath);

        if (func != null)
        {
            func(REQUEST_SUCCESS, localPath);
        }
    }

    /// <summary>
    /// A non-null evResult counts as a failure. Otherwise evParam is added, and its text must equal
    /// localPath exactly for the loop in OnLoadAsset to end.
    /// </summary>
    private void ThreadDownAsset(NotiData notiData)
    {
        if (notiData.evName == "UpdateDownLoad")
        {
            if (notiData.evResult != null)
            {
                m_successDownLoadFiles.Add(REQUEST_ERROR + notiData.evParam);
                return;
            }
            Debug.Log("资源下载完成===" + notiData.evParam.ToString());
            m_successDownLoadFiles.Add(notiData.evParam.ToString());
            Debug.Log("添加到完成列表==="+ m_successDownLoadFiles.Count);
        }
    }

    private bool IsDownComplete(string file)
    {
        return m_successDownLoadFiles.Contains(file);
    }

    private bool DownLoadOverTime(DateTime start)
    {
        TimeSpan startTime = new TimeSpan(start.Ticks);
        TimeSpan overTime = new TimeSpan(System.DateTime.Now.Ticks);
        TimeSpan timeSpan = overTime.Subtract(startTime).Duration();
        if (timeSpan.TotalSeconds > NetWorkManager.OVER_TIME)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region 图片资源下载
    public void ThreadLoadPicture(string picUrl, string filePath, Action<string, Texture2D> picFunc)
    {
        // The cache path is Util.DataPath plus the name, with .png added when needed, so the
        // lookup and the download use the same file.
        string path = Util.DataPath + AddPictureSuffix(filePath);
        bool isExist;

        try
        {
            isExist = System.IO.File.Exists(path);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            isExist = false;
        }

        if (isExist)
        {
            Debug.Log("文件已存在====");
            StartCoroutine(ThreadLoadLocalTexture(path, picFunc));
        }
        else
        {
            // With no network the caller gets REQUEST_ERROR and a tip at once, instead of waiting
            // for the download timeout.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                picFunc(REQUEST_ERROR, null);
                GameMgr.ShowMessageTip("请检查网络连接!!");
                return;
            }

            // A successful download goes on to load the file; an error or timeout goes to picFunc
            // with a null texture.
            DownLoadAsset(
                picUrl,
                path,
                (result, localpath) =>
                {
                    if (result.Equals(REQUEST_SUCCESS, System.StringComparison.Ordinal))
                    {
                        StartCoroutine(ThreadLoadLocalTexture(localpath, picFunc));
                    }
                    else
                    {
                        picFunc(result, null);
                    }
                });
        }
    }

    public void ThreadLoadLocalPicture(string localPath, Action<string, Texture2D> func)
    {
        StartCoroutine(ThreadLoadLocalTexture(localPath, func));
    }

    /// <summary>
    /// Retry counter shared by all local loads, not kept per file.
    /// </summary>
    int loadLocalPicTimes = 0;

    IEnumerator ThreadLoadLocalTexture(string localPath, Action<string, Texture2D> Func)
    {
        string filePath = localPath;

        if (!localPath.Contains("file:///"))
        {
            filePath = "file:///" + localPath;
        }

        WWW www = new WWW(filePath);

        yield return www;

        if (www.error != null)
        {
            Debug.Log("加载本地图片失败！"+ filePath);
            Debug.Log("加载本地图片失败====== Error is: " + www.error);

            www.Dispose();
            // On the first failure it waits 0.05 s and runs the load again inside this coroutine,
            // which reports the result. A failure during that retry resets the counter to 0 and
            // reports REQUEST_ERROR.
            if (loadLocalPicTimes == 0)
            {
                loadLocalPicTimes++;
                yield return new WaitForSeconds(0.05f);
                yield return ThreadLoadLocalTexture(filePath, Func);
                yield break;
            }
            else
            {
                loadLocalPicTimes = 0;
                Func(REQUEST_ERROR, null);
            }
            yield break;
        }
        
        Func(NetWorkManager.REQUEST_SUCCESS, www.texture);
        www.Dispose();

        // Resets the retry count and frees assets no longer referenced once the texture has been
        // handed over.
        loadLocalPicTimes = 0;
        Resources.UnloadUnusedAssets();
        yield return null;
    }

    private Texture2D FileStreamLoadTexture(string path)
    {
        // Reads the whole file into memory; LoadImage then replaces the 2048x1024 starting size
        // with the image's own size.
        System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open);
        byte[] bytes = new byte[file.Length];
        file.Read(bytes, 0, bytes.Length);
        file.Close();
        // 创建Texture
        Texture2D Tex2D = new Texture2D(2048, 1024, TextureFormat.ARGB32, false);
        bool isSuccess = Tex2D.LoadImage(bytes);
        Tex2D.Apply(); 

        if (isSuccess == false)
        {
            Debug.Log("Texture存在但生成Texture失败");
        }
        
        return Tex2D;
    }

    private string AddPictureSuffix(string picName)
    {
        // Example: for 'a/b/photo' the last segment is 'photo', so 'a/b/photo.png' is returned,
        // while 'a/b/x.jpg' comes back unchanged. With no '/', i is -1 and the whole name is
        // checked.
        int i = picName.LastIndexOf('/');
        string url = picName.Remove(0, i+1);

        for (int j = 0; j < picSuffixs.Length; j++)
        {
            if (url.Contains(picSuffixs[j]))
                return picName;
        }

        return string.Format(addSuffix,picName);
    }
    #endregion

    public void ClearNetWorkManager()
    {
        m_successDownLoadFiles.Clear();
        // The scene's cache folder is Util.DataPath plus the active scene's name.
        DeleteDirsFile(Util.DataPath + SceneManager.GetActiveScene().name);
    }

    public void DeleteDirsFile(string dirPath)
    {
        if (System.IO.Directory.Exists(dirPath))
        {
            Debug.Log("删除文件夹===" + dirPath);
            System.IO.DirectoryInfo dirs = new System.IO.DirectoryInfo(dirPath);

            DeleteDirs(dirs);
            dirs = null;
        }
    }

    /// <summary>
    /// Works depth first: subfolders, then files, then the folder itself, because
    /// DirectoryInfo.Delete without the recursive flag needs an empty folder.
    /// </summary>
    private void DeleteDirs(System.IO.DirectoryInfo dirs)
    {
        if (dirs == null || dirs.Exists == false)
        {
            return;
        }

        System.IO.DirectoryInfo[] dir = dirs.GetDirectories();
        if (dir != null)
        {
            for (int i = 0; i < dir.Length; i++)
            {
                if (dir[i] != null)
                {
                    DeleteDirs(dir[i]);
                }
            }
            dir = null;
        }

        System.IO.FileInfo[] file = dirs.GetFiles();
        if (file != null)
        {
            for (int i = 0; i < file.Length; i++)
            {
                if (file[i] != null)
                {
                    file[i].Delete();
                    file[i] = null;
                }
            }
            file = null;
        }
        dirs.Delete();
    }
}
