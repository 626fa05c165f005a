/*
 * Loads prefabs from Resources and asset bundles (with their dependencies) from the asset server,
 * keeping loaded bundles with their reference counts until Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : Manager
{
    private string m_BaseDownloadingURL;
    private AssetBundleManifest m_AssetBundleManifest;
    private Dictionary<string, AssetBundleInfo> m_LoadedAssetBundles = new Dictionary<string, AssetBundleInfo>();

    /// <summary>
    /// Instantiates the Resources prefab, named after the prefab; null when it does not exist.
    /// </summary>
    public GameObject LoadPrefab(string path)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogWarning("没有预设体==" + path);
            return null;
        }
        GameObject obj = Instantiate(prefab);
        obj.name = prefab.name;
        return obj;
    }

    string GetPlatformUrl()
    {
        AssetPlatform platform = Application.platform == RuntimePlatform.IPhonePlayer ? AssetPlatform.IOS : AssetPlatform.Android;
        return AppConst.AssetUrl + platform + "/";
    }

    /// <summary>
    /// Loads the manifest bundle manifestName from the folder bundleName; later bundles come from
    /// that folder.
    /// </summary>
    public void LoadManiFest(string bundleName, string manifestName, Action<bool> func)
    {
        m_BaseDownloadingURL = GetPlatformUrl() + bundleName + "/";
        StartCoroutine(OnLoadManiFest(m_BaseDownloadingURL + manifestName, func));
    }

    IEnumerator OnLoadManiFest(string url, Action<bool> func)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null || www.assetBundle == null)
        {
            Debug.Log("加载Manifest失败===" + url + " " + www.error);
            func(false);
            yield break;
        }
        AssetBundle bundle = www.assetBundle;
        m_AssetBundleManifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        bundle.Unload(false);
        func(m_AssetBundleManifest != null);
    }

    /// <summary>
    /// Loads the bundle and its dependencies, then answers the named asset, or null on failure.
    /// </summary>
    public void DownLoadAsset<T>(string abName, string assetName, Action<T[]> func) where T : UnityEngine.Object
    {
        StartCoroutine(OnDownLoadAsset(abName + AppConst.ExtName, assetName, func));
    }

    IEnumerator OnDownLoadAsset<T>(string abName, string assetName, Action<T[]> func) where T : UnityEngine.Object
    {
        List<string> bundles = new List<string>();
        if (m_AssetBundleManifest != null)
        {
            bundles.AddRange(m_AssetBundleManifest.GetAllDependencies(abName));
        }
        bundles.Add(abName);
        foreach (string name in bundles)
        {
            AssetBundleInfo info;
            if (!m_LoadedAssetBundles.TryGetValue(name, out info))
            {
                if (m_BaseDownloadingURL == null) m_BaseDownloadingURL = GetPlatformUrl();
                WWW www = new WWW(m_BaseDownloadingURL + name);
                yield return www;
                if (www.error != null || www.assetBundle == null)
                {
                    Debug.Log("下载资源包失败===" + name + " " + www.error);
                    func(null);
                    yield break;
                }
                info = new AssetBundleInfo(www.assetBundle);
                m_LoadedAssetBundles.Add(name, info);
            }
            info.m_ReferencedCount++;
        }
        T asset = m_LoadedAssetBundles[abName].m_AssetBundle.LoadAsset<T>(assetName);
        func(asset == null ? null : new T[] { asset });
    }

    /// <summary>
    /// Unloads every bundle, then calls back.
    /// </summary>
    public void Clear(Action func)
    {
        foreach (AssetBundleInfo info in m_LoadedAssetBundles.Values)
        {
            info.m_AssetBundle.Unload(true);
        }
        m_LoadedAssetBundles.Clear();
        m_AssetBundleManifest = null;
        if (func != null)
        {
            func();
        }
    }
}
