// Stand-in for the Unity engine: WWW (files and a local web root), WWWForm, asset bundles in the plain JSON prefab format, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // Reads at once; isDone turns true on the next frame, like a request that takes one frame.
    public class WWW : IDisposable
    {
        readonly int startFrame = Time.frameCount;
        readonly byte[] data = new byte[0];
        readonly string failure;
        Texture2D tex;
        AssetBundle bundle;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data) { }
        /// <summary>
        /// postData is never sent or used here, since the request only reads a file, while Unity
        /// sends it as the body of a POST request.
        /// </summary>
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            string file = LocalFile(url, out failure);
            if (failure is null)
            {
                if (File.Exists(file))
                {
                    data = File.ReadAllBytes(file);
                }
                else
                {
                    failure = url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? "404 Not Found" : "Couldn't open file " + file;
                }
            }
        }

        static string LocalFile(string url, out string error)
        {
            error = null;
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (scheme < 0)
            {
                return url;
            }
            string kind = url.Substring(0, scheme).ToLowerInvariant(), rest = url.Substring(scheme + 3);
            if (kind == "file")
            {
                return "/" + rest.TrimStart('/');
            }
            if (kind == "http" || kind == "https")
            {
                int q = rest.IndexOfAny(new[] { '?', '#' });
                if (q >= 0)
                {
                    rest = rest.Substring(0, q);
                }
                return Path.Combine(EngineHost.WebRoot ?? "", Uri.UnescapeDataString(rest));
            }
            error = "Unsupported URL: " + url;
            return null;
        }

        public string url { get; private set; }
        public bool isDone { get { return Time.frameCount > startFrame; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? data : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(data) : ""; } }
        public Texture2D texture
        {
            get
            {
                if (tex is null && isDone && failure is null)
                {
                    tex = Texture2D.Decode(data, FileName());
                }
                return tex;
            }
        }
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle is null && isDone && failure is null)
                {
                    bundle = AssetBundle.Parse(data, FileName());
                }
                return bundle;
            }
        }

        string FileName() { return Path.GetFileNameWithoutExtension(url.Split('?')[0]); }
        /// <summary>
        /// This does nothing in the stub; Unity's Dispose aborts a download that is still running
        /// and frees the request.
        /// </summary>
        public void Dispose() { }

        public static string UnEscapeURL(string s) { return s is null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
        public static string EscapeURL(string s) { return s is null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            body.Append(body.Length > 0 ? "&" : "").Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }

    // A bundle file: {"assets": [prefab node, ...], "manifest": {"bundle": ["dependency", ...]}}.
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        internal static AssetBundle Parse(byte[] data, string name)
        {
            var bundle = new AssetBundle { name = name };
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(data))
                {
                    JsonElement root = doc.RootElement;
                    if (root.TryGetProperty("assets", out JsonElement assets))
                    {
                        foreach (JsonElement node in assets.EnumerateArray())
                        {
                            bundle.assets.Add(Resources.BuildTemplate(node));
                        }
                    }
                    if (root.TryGetProperty("manifest", out JsonElement manifest))
                    {
                        var m = new AssetBundleManifest { name = "AssetBundleManifest" };
                        foreach (JsonProperty p in manifest.EnumerateObject())
                        {
                            var deps = new List<string>();
                            foreach (JsonElement d in p.Value.EnumerateArray())
                            {
                                deps.Add(d.GetString());
                            }
                            m.direct[p.Name] = deps;
                        }
                        bundle.assets.Add(m);
                    }
                }
            }
            catch (JsonException)
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because it is not a valid bundle.");
                return null;
            }
            return bundle;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            return assets.Find(a => type.IsInstanceOfType(a) && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        }
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return Array.ConvertAll(LoadAllAssets(typeof(T)), a => (T)a); }
        public Object[] LoadAllAssets(Type type) { return assets.FindAll(type.IsInstanceOfType).ToArray(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                assets.ForEach(DestroyNow);
            }
            DestroyNow(this);
        }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, List<string>> direct = new Dictionary<string, List<string>>();

        public string[] GetAllAssetBundles() { return new List<string>(direct.Keys).ToArray(); }
        string[] Direct(string assetBundleName)
        {
            return direct.TryGetValue(assetBundleName, out List<string> d) ? d.ToArray() : new string[0];
        }
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(Direct(assetBundleName));
            while (todo.Count > 0)
            {
                string d = todo.Dequeue();
                if (!all.Contains(d) && d != assetBundleName)
                {
                    all.Add(d);
                    Array.ForEach(Direct(d), todo.Enqueue);
                }
            }
            return all.ToArray();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Here public properties are read and written too, and private fields marked
        /// SerializeField are skipped, while Unity's JsonUtility ignores properties and includes
        /// such fields.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonSerializer.Deserialize(json, type, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
        public static string ToJson(object obj) { return obj is null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options); }
    }
}
