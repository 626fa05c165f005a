/*
 * Parses a bundle list, given as text or read from a file, into AssetData records. Each non-empty
 * line holds fields split by '|': a bundle path, then optionally a size and an MD5. ParseData does
 * the work. txtDateParseList returns its list, and txtDateParse indexes that list by name.
 * RemoveFileSuffix reduces the name to its bare file name.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetsDataParse
{

    /// <summary>
    /// 将bundle_infos.txt文件解析（存储）到字典中和列表中
    /// </summary>
    /// <param name="txtPath"></param>
    /// <returns></returns>
    public static Dictionary<string, AssetData> txtDateParse(string assetDate, string txtPath)
    {
        // Dictionary.Add throws on a repeated key, so two lines whose names match after suffix
        // removal cannot both be indexed.
        Dictionary<string, AssetData> assetDateDic = new Dictionary<string, AssetData>();
        List<AssetData> assetDates = ParseData(assetDate, txtPath);
        // A missing list gives an empty dictionary.
        for (int i = 0; assetDates != null && i < assetDates.Count; i++)
        {
            assetDateDic.Add(assetDates[i].Name, assetDates[i]);
        }
        return assetDateDic;
    }

    /// <summary>
    /// 将bundle_infos.txt文件解析（存储）到字典中和列表中
    /// </summary>
    /// <param name="txtPath"></param>
    /// <returns></returns>
    public static List<AssetData> txtDateParseList(string assetDate, string txtPath)
    {
        return ParseData(assetDate, txtPath);
    }

    /// <summary>
    /// 解析文件==
    /// </summary>
    /// <param name="assetDate"></param>
    /// <param name="txtPath"></param>
    /// <returns></returns>
    private static List<AssetData> ParseData(string assetDate, string txtPath)
    {
        string txtFile;
        // Text passed in wins; the file at txtPath is read only when assetDate is null, and a
        // missing file makes this return null.
        if (assetDate == null)
        {
            txtFile = GetJsonTxt(txtPath);
        }
        else
        {
            txtFile = assetDate;
        }
        if (txtFile == null)
        {
            Debug.Log("资源信息不存在===");
            return null;
        }
        // Splitting on '\n' leaves a trailing '\r' on CRLF lines, which the Trim calls below
        // remove from the size and MD5 fields.
        string[] jsonTexts = txtFile.Split('\n');
        List<AssetData> assetDatas = new List<AssetData>();
        for (int i = 0; i < jsonTexts.Length; i++)
        {
            AssetData assetData = new AssetData();
            if (string.IsNullOrEmpty(jsonTexts[i]))
            {
                continue;
            }
            string[] assetDateTxt = jsonTexts[i].Split('|');
            //===：抓捕资源是长名称的，如：img_frame_wall_101.ab或：img_frame_wall_101.u3d丢弃Bundle后缀，从下往上搜索到/，得到起始位置，按长度截取到的资源名

            string val = assetDateTxt[0];  //获取包名name==  length:41
            // Example: "ResourcesBundle/a.unity3d|12|x" gives Path "ResourcesBundle/" and, after
            // RemoveFileSuffix, Name "a". A line with no '/' gives an empty Path.
            assetData.Name = val.Substring(val.LastIndexOf('/') + 1);
            assetData.Path = val.Substring(0, val.LastIndexOf('/') + 1);
            // Every occurrence of Util.DataPath is removed from the directory, keeping only the
            // remainder.
            if (assetData.Path.Contains(Util.DataPath))
            {
                Debug.Log("ab包包含沙盒路径===" + assetData.Path);
                assetData.Path = assetData.Path.Replace(Util.DataPath, string.Empty);
                Debug.Log("ab包去除路径===" + assetData.Path);
            }


            //无后缀：去除资源名的后缀
            assetData.Name = RemoveFileSuffix(assetData.Name);

            // Short lines raise index errors that land in the catch. With only a name, both fields
            // stay unset; with a name and size, only Size is set. The record is still added either
            // way.
            try
            {
                if (assetDateTxt[1] != null)
                {
                    assetData.Size = assetDateTxt[1].Trim();//空格处理（后面有\r\r\r\r） //UILabel得到Size
                }
                else
                {
                    assetData.Size = null;
                }
                if (assetDateTxt[2] != null)
                {
                    assetData.ABMD5 = assetDateTxt[2].Trim();//空格处理（后面有\r\r\r\r） 
                }
                else
                {
                    assetData.ABMD5 = null;
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("该列表没有大小或MD值" + e); //Part.length为4时，应该没有问题，content为3时，都没有ABMD5值。
            }
            assetDatas.Add(assetData);//添加资源标志符（名字、大小、ABMD5值）
        }
        return assetDatas;
    }

    /// <summary>
    /// Example: dir\a.b.c becomes dir/a.b.c, with first = 3 and second = 7, returning "a.b"; only
    /// the last extension goes. The replacement keeps the length, so positions found in filePath
    /// match val.
    /// </summary>
    public static string RemoveFileSuffix(string filePath)
    {
        string val = filePath.Replace("\\", "/");
        int first = val.LastIndexOf("/");
        if (!val.Contains("."))
        {
            // With no dot anywhere, this returns everything after the last slash, or the whole
            // string if there is none.
            return val.Substring(first + 1);
        }
        int second = filePath.LastIndexOf(".");    //获取文件后缀的'.'位置
        if (second == -1)
            throw new System.Exception("can not find /!!!");

        return val.Substring(first + 1, second - first - 1);
    }

    /// <summary>
    /// 获取本地json文件
    /// </summary>
    /// <param name="path">文件路径</param>
    /// <returns></returns>
    private static string GetJsonTxt(string path)
    {
        string result = null;
        if (File.Exists(path))
        {
            result = File.ReadAllText(path);
        }
        return result;
    }
}
