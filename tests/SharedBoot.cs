using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

/// <summary>
/// The one Player booted in the tests' own load context (scene None: the framework is up, no panorama).
/// </summary>
public static class Shared
{
    static readonly StringWriter output = new StringWriter();
    static readonly Lazy<Player> player = new Lazy<Player>(() =>
    {
        Player p = new Player(new[] { "--scene", "None" }, output);
        p.Boot();
        return p;
    });

    public static string TestsDir { get; } = Dir();

    public static string WebRoot
    {
        get { return Path.Combine(TestsDir, "server"); }
    }

    static string Dir([CallerFilePath] string path = "")
    {
        return Path.GetDirectoryName(path);
    }

    public static AppFacade Boot()
    {
        _ = player.Value;
        return AppFacade.Instance;
    }

    public static int Mark
    {
        get { Boot(); return output.GetStringBuilder().Length; }
    }

    public static string Since(int mark)
    {
        return output.ToString().Substring(mark);
    }

    /// <summary>
    /// Serves the tests' web root to WWW and HttpClient, here or in a Booted app (other boots move HttpClient's proxy).
    /// </summary>
    public static void ServeTestData(Booted app = null)
    {
        if (app == null) Boot();
        Type proxy = app == null ? typeof(HttpClientProxy) : app.Type("HttpClientProxy");
        Type host = app == null ? typeof(EngineHost) : app.Type("UnityEngine.EngineHost");
        host.GetProperty("WebRoot").SetValue(null, WebRoot);
        proxy.GetMethod("Start").Invoke(null, new object[] { WebRoot });
    }

    /// <summary>
    /// Runs frames until the condition holds (worker threads get real time too); false after 10 s.
    /// </summary>
    public static bool FramesUntil(Func<bool> condition, Action frame = null)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            (frame ?? EngineHost.Frame)();
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>
    /// A manager of a Booted app (they sit on the GameObject named AppManager).
    /// </summary>
    public static dynamic Manager(Booted app, string type)
    {
        return app.Find("AppManager").GetComponent(app.Type(type));
    }

    public static dynamic ListInfo(Booted app, string name, Action func)
    {
        dynamic info = Activator.CreateInstance(app.Type("AssetListInfo"));
        info.name = name;
        info.path = "t2";
        info.func = func;
        return info;
    }

    /// <summary>
    /// Serves the test data and leaves the update's local folder with one file that matches the
    /// list and one that differs; returns that folder.
    /// </summary>
    public static string OutdatedUpdateFolder(Booted app)
    {
        ServeTestData(app);
        string data = app.Player.DataDir + "/t2/";
        Directory.CreateDirectory(data);
        File.WriteAllText(data + "same.txt", "same");
        File.WriteAllText(data + "diff.txt", "old");
        return data;
    }

    public static bool Until(Booted app, Func<bool> condition)
    {
        return FramesUntil(condition, () => app.Call("UnityEngine.EngineHost", "Frame"));
    }

    public static string Read(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    public static void SetPanelType(Booted app, dynamic panel, string showType)
    {
        object info = app.Type("PanelBase").GetProperty("CurrPanelType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue((object)panel);
        info.GetType().GetField("_panelShowType").SetValue(info, Enum.Parse(app.Type("PanelShowType"), showType));
    }
}
