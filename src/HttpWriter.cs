/*
 * Holds a server URL, an optional route and token, and form fields for one HTTP request;
 * GetServerUrl builds the query string and AddField fills the WWWForm.
 */
using LitJson;
using UnityEngine;

public class HttpWriter
{

    public string assetName;
    public bool _isGet;
    private string _serverUrl = string.Empty;
    private string _route = string.Empty;
    private string _token = string.Empty;

    public WWWForm wwwForm;

    public HttpWriter(string url)
    {
        _serverUrl = url;
        wwwForm = new WWWForm();
    }

    public HttpWriter(string url, string token) : this(url)
    {
        _token = token;
    }

    public HttpWriter(string url, string route, string token) : this(url, token)
    {
        _route = route;
    }

    /// <summary>
    /// 获取服务端链接
    /// </summary>
    /// <returns></returns>
    public string GetServerUrl()
    {
        string url = _serverUrl;
        if (_route != null && _route != string.Empty)
        {
            url += "?route=api/" + _route;
        }
        if (_token != null && _token != string.Empty)
        {
            // With base B, route "login" and token "t" the result is
            // B?route=api/login&api_token=t; with no route the token starts the query with "?".
            url += (url.Contains("?") ? "&" : "?") + "api_token=" + _token;
        }
        // The logged copy has the token text replaced by ***, while the returned URL keeps it.
        Debug.Log("Writer=" + (string.IsNullOrEmpty(_token) ? url : url.Replace(_token, "***")));
        return url;
    }

    /// <summary>
    /// 添加参数
    /// </summary>
    /// <param name="fieldName">Field name.</param>
    /// <param name="value">Value.</param>
    public void AddField(string fieldName, string value)
    {
        wwwForm.AddField(fieldName, value);
    }
}
