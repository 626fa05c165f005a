/*
 * Plain data holders for asset bundles: a loaded bundle with a reference count that starts at
 * zero, serializable per-platform lists of asset entries, and a name and path pair with a
 * callback.
 */
using System.IO;
using UnityEngine;
using System;

public class AssetBundleInfo
{
    public AssetBundle m_AssetBundle;
    public int m_ReferencedCount;

    public AssetBundleInfo(AssetBundle assetBundle)
    {
        m_AssetBundle = assetBundle;
        m_ReferencedCount = 0;
    }
}

[Serializable]
public class AllAssetDatas
{
    public string Platform;//操作系统 IOS：WEB:
    public AssetData[] AssetDatas;
}
[Serializable]
public class AssetData
{
    public string Name;
    public string Size;
    public string Path;
    public string ABName;
    public string ABMD5;
}

public class AssetListInfo
{
    public string name;
    public string path;
    public Action func;
}
