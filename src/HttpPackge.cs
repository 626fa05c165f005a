/*
 * Wraps a WWW request with its callbacks and a timeout flag; error gives a fixed timeout message
 * while IsOverTime is set, otherwise the WWW object's own error.
 */
using UnityEngine;
using System;

public class HttpPackge
{
    bool _isOverTime;

    public Action<string> actionFunc;

    /// <summary>
    /// 加载结果处理 第一个参数为资源名称 第二个参数为加载结果
    /// </summary>
    public Action<string, WWW> picFunc;

    /// <summary>  
    /// WWW Object
    /// </summary>  
    public WWW WWWObject
    {
        get;
        set;
    }
    public string error
    {
        get { if (IsOverTime) return "http request over time"; return WWWObject.error; }
    }

    public bool IsOverTime
    {
        get { return _isOverTime; }
        set { _isOverTime = value; }
    }
}
