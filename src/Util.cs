/*
 * Small helpers: content and data paths, MD5 of text and files, the network state and memory
 * clean-up.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Util
{
    /// <summary>
    /// 可写的数据目录,以'/'结尾
    /// </summary>
    public static string DataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    /// <summary>
    /// The content folder (StreamingAssets) as a URL that WWW reads; on Android the path is
    /// already one (jar:file://).
    /// </summary>
    public static string AppContentPath()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/";
        }
        return "file://" + Application.streamingAssetsPath + "/";
    }

    /// <summary>
    /// 本地文件路径转为WWW加载的地址
    /// </summary>
    public static string GetLoadDataPath(string path)
    {
        return "file://" + path;
    }

    public static bool NetAvailable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public static string md5(string source)
    {
        return ToHex(MD5.HashData(Encoding.UTF8.GetBytes(source)));
    }

    public static string md5file(string file, ref int length)
    {
        byte[] bytes = File.ReadAllBytes(file);
        length = bytes.Length;
        return ToHex(MD5.HashData(bytes));
    }

    static string ToHex(byte[] hash)
    {
        return BitConverter.ToString(hash).Replace("-", "").ToLower();
    }

    public static void ClearMemory()
    {
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
