/*
 * Tests the framework's managers inside the test process, through Shared.Boot, EngineHost and the
 * managers' own statics, and starts a fresh Booted player where a test needs a clean start.
 * Callbacks from requests, downloads, timers and pools arrive only as engine time passes. So each
 * test advances frames with EngineHost.Frame or Run, or polls with Shared.FramesUntil, before it
 * asserts. The small classes ahead of the test class are fixtures: a command that records each
 * run, a view and a messenger that expose protected messaging calls, and three empty singletons.
 * Tests that change global engine state, such as screen resolution or camera devices, put it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CountCommand : ICommand
{
    /// <summary>
    /// Runs is static so that every command instance the facade creates reports into one list. It
    /// outlives each test, so a test must Clear it before use.
    /// </summary>
    public static readonly List<(CountCommand command, object body)> Runs = new List<(CountCommand, object)>();

    public void Execute(IMessage message)
    {
        Runs.Add((this, message.Body));
    }
}

public class Watcher : View
{
    public readonly List<string> Got = new List<string>();

    /// <summary>
    /// Watch(true) subscribes this view to the given message names and Watch(false) unsubscribes
    /// it. Each call copies the names into a new list for the protected registration calls.
    /// </summary>
    public void Watch(bool on, params string[] names)
    {
        if (on)
        {
            RegisterCommandMessage(this, new List<string>(names));
        }
        else
        {
            RemoveCommandMessage(this, new List<string>(names));
        }
    }

    public override void OnMessage(IMessage message)
    {
        // Stores name and body as one string, so body 3 sent as "T2View" is kept as "T2View 3".
        Got.Add(message.Name + " " + message.Body);
    }
}

public class Messenger : Base
{
    /// <summary>
    /// Messenger only widens Base's protected SendMessage and RemoveMessage so the Messages test
    /// can call them from outside.
    /// </summary>
    public void Send(string type, string name, object content)
    {
        SendMessage(type, name, content);
    }

    public void Remove(string type, MessageCenter.DeleMessageDelivery handler)
    {
        RemoveMessage(type, handler);
    }
}

/// <summary>
/// OnlyOne is a plain Singleton. MonoOne is created on demand by Instance, and MonoFound is added
/// by hand before Instance is read.
/// </summary>
public class OnlyOne : Singleton<OnlyOne>
{
}

public class MonoOne : SingletonMono<MonoOne>
{
}

public class MonoFound : SingletonMono<MonoFound>
{
}

public class FrameworkJobTests
{
    [Fact]
    public void PromotionTextures()
    {
        // Mark records where shared output stands, so Since returns only what this test printed.
        int mark = Shared.Mark;
        List<string> got = new List<string>();
        // Both requests are queued before any reply, and the assertions show replies go out in
        // order: "a" reaches the first callback and "b" the second. "c" finds no waiting callback
        // and is dropped, and the exception check confirms that nothing throws.
        AppManager.Ins.StoreRequestTextures("banner", r => got.Add("first " + r));
        AppManager.Ins.StoreRequestTextures("side", r => got.Add("second " + r));
        foreach (string reply in new[] { "a", "b", "c" })
        {
            EngineHost.UnitySendMessage("AppManager", "RequestTexturesCallback", reply);
            EngineHost.Frame();
        }
        string output = Shared.Since(mark);
        Assert.Contains("native: RequestTextures banner\n", output.Replace("\r", ""));
        Assert.Contains("native: RequestTextures side\n", output.Replace("\r", ""));
        Assert.Equal(new[] { "first a", "second b" }, got);
        Assert.DoesNotContain("exception", output);
    }

    [Fact]
    public void HttpApiRequest()
    {
        Shared.ServeTestData();
        string url = "http://api.test/index.php";
        HttpWriter again = new HttpWriter(url, "product/list", "tok");
        // GetServerUrl is called once before the assertion, so the check also shows that a
        // repeated call returns the same URL.
        again.GetServerUrl();
        Assert.Equal(url + "?route=api/product/list&api_token=tok", again.GetServerUrl());
        // Without a route, the URL carries only the token.
        Assert.Equal(url + "?api_token=tok", new HttpWriter(url, "tok").GetServerUrl());
        HttpWriter get = new HttpWriter(url, "product/list", "tok") { _isGet = true };
        HttpWriter post = new HttpWriter(url, "product/add", "tok");
        post.AddField("id", "61");
        HttpWriter missing = new HttpWriter("http://api.test/none.php", "product/list", "tok") { _isGet = true };
        foreach (HttpWriter writer in new[] { get, post, missing })
        {
            string result = null;
            // Each request is polled frame by frame until its callback sets result. The unknown
            // page "none.php" yields REQUEST_ERROR, while both the GET and the POST receive the
            // JSON body.
            NetWorkManager.Ins.HttpRequest(writer, r => result = r);
            Assert.True(Shared.FramesUntil(() => result != null));
            Assert.Equal(writer == missing ? NetWorkManager.REQUEST_ERROR : "{\"code\":200}", result);
        }
    }

    [Fact]
    public void Downloads()
    {
        Shared.ServeTestData();
        string scene = SceneManager.GetActiveScene().name;
        string dir = Util.DataPath + scene + "/";
        List<string> results = new List<string>();
        foreach (string name in new[] { "a.txt", "none.txt" })
        {
            int count = results.Count;
            // The callback gets a result word and a path. For a file the server lacks, the path is
            // empty, as the trailing space in "request_error " shows, and no file is written.
            NetWorkManager.Ins.DownLoadAsset("http://files.test/" + name, dir + "t2/" + name, (r, p) => results.Add(r + " " + p));
            Assert.True(Shared.FramesUntil(() => results.Count > count));
        }
        Assert.Equal(new[] { "request_success " + dir + "t2/a.txt", "request_error " }, results);
        Assert.Equal("t2 download", Shared.Read(dir + "t2/a.txt"));
        Assert.False(File.Exists(dir + "t2/none.txt"));

        // Both URLs use the same cache name "t2pic". So the second, failing URL still yields the
        // 3-pixel-wide texture and the cached t2pic.png left by the first download.
        foreach (string url in new[] { "http://files.test/pic.png", "http://files.test/gone.png" })
        {
            Texture2D texture = null;
            NetWorkManager.Ins.ThreadLoadPicture(url, scene + "/t2pic", (r, t) => texture = t);
            Assert.True(Shared.FramesUntil(() => texture != null));
            Assert.Equal(3, texture.width);
            Assert.True(File.Exists(dir + "t2pic.png"));
        }
        string failed = null;
        // With a fresh cache name the failing URL really fails: the result is REQUEST_ERROR, the
        // texture is null, and the two together give REQUEST_ERROR followed by "True".
        NetWorkManager.Ins.ThreadLoadPicture("http://files.test/gone.png", scene + "/t2gone", (r, t) => failed = r + (t == null));
        Assert.True(Shared.FramesUntil(() => failed != null));
        Assert.Equal(NetWorkManager.REQUEST_ERROR + "True", failed);

        // Both answer at once while both wait: each download hears only its own result.
        results.Clear();
        NetWorkManager.Ins.DownLoadAsset("http://files.test/a.txt", dir + "t2/b.txt", (r, p) => results.Add("b " + r));
        NetWorkManager.Ins.DownLoadAsset("http://files.test/none.txt", dir + "t2/none.txt", (r, p) => results.Add("none " + r));
        EngineHost.Frame();
        EngineHost.Frame();
        // Reads ThreadManager's private m_DoneEvents by reflection. The test waits until both
        // finished jobs sit there at once, and only then lets the results be delivered.
        System.Collections.ICollection answers = (System.Collections.ICollection)typeof(ThreadManager).GetField("m_DoneEvents", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Shared.Boot().GetManager<ThreadManager>());
        Assert.True(Shared.FramesUntil(() => answers.Count == 2, () => { }));
        Assert.True(Shared.FramesUntil(() => results.Count == 2));
        // The two results may arrive in either order, so they are sorted before comparison.
        Assert.Equal(new[] { "b request_success", "none request_error" }, results.OrderBy(r => r));
        Assert.True(File.Exists(dir + "t2/b.txt"));
        // ClearNetWorkManager removes the active scene's whole data folder, including every t2
        // file written above.
        NetWorkManager.Ins.ClearNetWorkManager();
        Assert.False(Directory.Exists(dir));
    }

    [Fact]
    public void ResourceUpdate()
    {
        // Runs in a separate Booted player, whose managers are reached by name through
        // Shared.Manager. The done counter must reach exactly one.
        Booted app = new Booted("--scene", "None");
        string data = Shared.OutdatedUpdateFolder(app);
        int done = 0;
        Shared.Manager(app, "ResourceUpdateManager").CheckUpdateAsset(Shared.ListInfo(app, "list.json", () => done++));
        Assert.True(Shared.Until(app, () => done == 1));
        // Only the changed file is replaced: diff.txt receives the new content, same.txt keeps its
        // own, and the fetched list is stored beside them.
        Assert.Equal("new", Shared.Read(data + "diff.txt"));
        Assert.Equal("same", Shared.Read(data + "same.txt"));
        Assert.True(File.Exists(data + "list.json"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void Sound()
    {
        SoundManager sound = Shared.Boot().GetManager<SoundManager>();
        bool done = false;
        // The clip lasts 0.5 seconds. After 0.45 seconds the finish callback has not fired, and
        // after a further 0.1 (0.55 in all) it has.
        sound.PlayByName("click", () => done = true);
        AudioSource source = sound.transform.Find("AudioSource").GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal("click", source.clip.name);
        Assert.Equal(0.5f, source.clip.length, 3);
        EngineHost.Run(0.45f);
        Assert.False(done);
        EngineHost.Run(0.1f);
        Assert.True(done);
    }

    [Fact]
    public void BundleListParsing()
    {
        Shared.Boot();
        // Each line is path|size|md5, and Name is the file name without its suffix. Path keeps a
        // forward-slash prefix ("ResourcesBundle/"), while the backslash line "models\\g_17.ab"
        // ends up with an empty Path.
        string text = "ResourcesBundle/panel.unity3d|120|abc\r\nmodels\\g_17.ab|2048|def\r\n";
        List<AssetData> list = AssetsDataParse.txtDateParseList(text, null);
        Assert.Equal(new[] { "panel|ResourcesBundle/|120|abc", "g_17||2048|def" }, list.ConvertAll(a => a.Name + "|" + a.Path + "|" + a.Size + "|" + a.ABMD5));
        string file = Path.Combine(Util.DataPath, "t2-bundles.txt");
        File.WriteAllText(file, text);
        // Given null text, the parser reads the file instead, and the dictionary is keyed by the
        // bare name.
        Dictionary<string, AssetData> byName = AssetsDataParse.txtDateParse(null, file);
        Assert.Equal(new[] { "panel", "g_17" }, byName.Keys);
        Assert.Equal("ResourcesBundle/", byName["panel"].Path);
        // An absent file gives null from the list parser but an empty dictionary from the map
        // parser.
        Assert.Null(AssetsDataParse.txtDateParseList(null, file + ".missing"));
        Assert.Empty(AssetsDataParse.txtDateParse(null, file + ".missing"));
        Assert.Equal("panel", AssetsDataParse.RemoveFileSuffix("ResourcesBundle/panel.unity3d"));
    }

    [Fact]
    public void Panels()
    {
        Booted app = new Booted("--scene", "None");
        dynamic panels = Shared.Manager(app, "PanelManager");
        // The mask is a child of PanelMaskManager's instance, reached through Booted.Static.
        dynamic mask = app.Static("PanelMaskManager", "Instance").transform.Find("UIMaskPanel").gameObject;

        // With the panel's default type, HideOrReturnPanel just hides it.
        dynamic tip = panels.OpenPanel("InfoTipPanel");
        Assert.True(tip.gameObject.activeSelf);
        panels.HideOrReturnPanel("InfoTipPanel");
        Assert.False(tip.gameObject.activeSelf);

        // Opening a second CanToStack panel hides the first and shows the mask. Hiding the top
        // panel brings the first back and hides the mask.
        Shared.SetPanelType(app, tip, "CanToStack");
        dynamic wait = panels.GetPanel("LoadWaitpanel");
        Shared.SetPanelType(app, wait, "CanToStack");
        panels.OpenPanel("InfoTipPanel");
        panels.OpenPanel("LoadWaitpanel");
        Assert.False(tip.gameObject.activeSelf);
        Assert.True(wait.gameObject.activeSelf);
        Assert.True(mask.activeSelf);
        panels.HideOrReturnPanel("LoadWaitpanel");
        Assert.True(tip.gameObject.activeSelf);
        Assert.False(wait.gameObject.activeSelf);
        Assert.False(mask.activeSelf);
        panels.HideOrReturnPanel("InfoTipPanel");
        Assert.False(tip.gameObject.activeSelf);

        // An open HideOther panel hides the Normal panel beneath it and restores that panel when
        // hidden.
        Shared.SetPanelType(app, tip, "Normal");
        dynamic hint = panels.GetPanel("HintMobileNetPanel");
        Shared.SetPanelType(app, hint, "HideOther");
        panels.OpenPanel("InfoTipPanel");
        panels.OpenPanel("HintMobileNetPanel");
        Assert.False(tip.gameObject.activeSelf);
        Assert.True(hint.gameObject.activeSelf);
        panels.HideOrReturnPanel("HintMobileNetPanel");
        Assert.True(tip.gameObject.activeSelf);
        Assert.False(hint.gameObject.activeSelf);
        // ShowMessageTip writes into InfoTipTxt, which SceneKit.Text reads back.
        app.Static("GameLogicManager", "Ins").ShowMessageTip("t2 tip");
        Assert.Equal("t2 tip", SceneKit.Text(app, "InfoTipTxt"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void CommandsAndViews()
    {
        AppFacade facade = Shared.Boot();
        CountCommand.Runs.Clear();
        Watcher view = new GameObject("T2Watcher").AddComponent<Watcher>();
        facade.RegisterCommand("T2Cmd", typeof(CountCommand));
        view.Watch(true, "T2Cmd", "T2View");
        // Before unregistering, bodies 1 and 2 each run in a new CountCommand and reach the view,
        // and 3 reaches the view through T2View. After RemoveMultiCommand and unwatching, 4
        // reaches neither.
        facade.SendMessageCommand("T2Cmd", 1);
        facade.SendMessageCommand("T2Cmd", 2);
        facade.SendMessageCommand("T2View", 3);
        facade.RemoveMultiCommand("T2Cmd");
        view.Watch(false, "T2Cmd", "T2View");
        facade.SendMessageCommand("T2Cmd", 4);
        Object.Destroy(view.gameObject);
        Assert.Equal(new object[] { 1, 2 }, CountCommand.Runs.ConvertAll(r => r.body));
        Assert.NotSame(CountCommand.Runs[0].command, CountCommand.Runs[1].command);
        Assert.Equal(new[] { "T2Cmd 1", "T2Cmd 2", "T2View 3" }, view.Got);
    }

    [Fact]
    public void Messages()
    {
        Shared.Boot();
        Messenger messenger = new GameObject("T2Messenger").AddComponent<Messenger>();
        List<string> got = new List<string>();
        MessageCenter.DeleMessageDelivery first = kv => got.Add("first " + kv.Key + " " + kv.Values);
        MessageCenter.DeleMessageDelivery second = kv => got.Add("second " + kv.Key + " " + kv.Values);
        // Both handlers hear 9. Once first is removed, only second hears 10, and once second is
        // removed, 11 reaches no one. Sending to and removing from "T2Nobody", a type with no
        // listeners, must not throw.
        messenger.ReceiveMessage("T2Msg", first);
        messenger.ReceiveMessage("T2Msg", second);
        messenger.Send("T2Msg", "price", 9);
        messenger.Remove("T2Msg", first);
        messenger.Send("T2Msg", "price", 10);
        messenger.Remove("T2Msg", second);
        messenger.Send("T2Msg", "price", 11);
        messenger.Send("T2Nobody", null, null);
        messenger.Remove("T2Nobody", first);
        Object.Destroy(messenger.gameObject);
        Assert.Equal(new[] { "first price 9", "second price 9", "second price 10" }, got);
    }

    [Fact]
    public void ObjectPools()
    {
        Shared.Boot();
        ObjectPoolManager pools = ObjectPoolManager.Ins;
        GameObject single = new GameObject("T2Single");
        // With a count of 1, the template itself becomes the pooled item. It is deactivated on
        // creation, and the first GetObj hands it out active.
        GameObjectPool pool = pools.CreatePool("T2Single", 1, single);
        Assert.Equal(1, pool.GetPoolCount());
        Assert.False(single.activeSelf);
        Assert.Same(single, pools.GetObj("T2Single"));
        Assert.True(single.activeSelf);
        // The pool is now empty, so GetObj grows it with a clone, and passing false leaves that
        // clone inactive.
        GameObject grown = pools.GetObj("T2Single", false);
        Assert.Equal("T2Single(Clone)", grown.name);
        Assert.False(grown.activeSelf);
        // Releasing the extra clone keeps the count at 1. The null check after the next frame
        // shows the clone was destroyed rather than pooled.
        pools.Release("T2Single", grown);
        Assert.Equal(1, pool.GetPoolCount());

        GameObject template = new GameObject("T2Many");
        // With a count of 3, the template stays active and is not among the items handed out.
        GameObjectPool many = pools.CreatePool("T2Many", 3, template);
        Assert.Equal(3, many.GetPoolCount());
        Assert.True(template.activeSelf);
        GameObject taken = pools.GetObj("T2Many");
        Assert.NotSame(template, taken);

        // Removing the pools leaves single and taken alive, so the test destroys them itself at
        // the end.
        pools.RemovePoolByName("T2Single");
        pools.RemoveAllPool();
        EngineHost.Frame();
        // Unity's overloaded == reports a destroyed object as null once the frame has run.
        Assert.True(grown == null);
        Assert.True(single != null && taken != null);
        Assert.Null(pools.GetPool("T2Single"));
        Assert.Null(pools.GetPool("T2Many"));
        Assert.Null(pools.GetObj("T2Many"));
        Object.Destroy(single);
        Object.Destroy(taken);
        Object.Destroy(template);
    }

    [Theory]
    [InlineData(1080, 1920, 0f, 100f)]
    [InlineData(1536, 2048, 1f, 100f)]
    [InlineData(720, 1600, 0f, 100f)]
    [InlineData(1920, 1080, 0.5f, 150f)]
    public void LayoutHelpers(int width, int height, float match, float cellWidth)
    {
        CanvasScaler scaler = Shared.Boot().GetManager<PanelManager>().PanelRootScaler;
        float before = scaler.matchWidthOrHeight;
        // Starting from a match of 0.5, one frame lets AdaptionUI and ShowPromotionLayout react.
        // The two tall portrait screens get 0, the 1536x2048 screen gets 1, and landscape keeps
        // 0.5 with 150-wide cells. Height stays at 0.4 of the width, as in 100x40.
        Screen.SetResolution(width, height, true);
        scaler.matchWidthOrHeight = 0.5f;
        AdaptionUI adaption = scaler.gameObject.AddComponent<AdaptionUI>();
        GameObject grid = new GameObject("T2Grid");
        grid.AddComponent<GridLayoutGroup>().cellSize = new Vector2(100, 40);
        grid.AddComponent<ShowPromotionLayout>();
        EngineHost.Frame();
        float newMatch = scaler.matchWidthOrHeight;
        Vector2 cell = grid.GetComponent<GridLayoutGroup>().cellSize;
        // Resolution and match are restored and the added components destroyed before any
        // assertion, so a failing case cannot carry its settings into later tests.
        Screen.SetResolution(1080, 1920, true);
        scaler.matchWidthOrHeight = before;
        Object.Destroy(adaption);
        Object.Destroy(grid);
        Assert.Equal(match, newMatch);
        Assert.Equal(cellWidth, cell.x, 3);
        Assert.Equal(cellWidth * 0.4f, cell.y, 3);
    }

    [Fact]
    public void DeviceCamera()
    {
        Shared.Boot();
        CameraBase camera = new GameObject("T2Camera").AddComponent<CameraBase>();
        List<bool> results = new List<bool>();
        // With no devices, the callback reports false within 0.1 seconds.
        camera.OpenWebCamTexture(results.Add);
        EngineHost.Run(0.1f);
        Assert.Equal(new[] { false }, results);
        // With one device, after 0.3 seconds the texture plays but no new result has arrived.
        // After another 0.2 seconds, true is reported.
        WebCamTexture.devices = new[] { new WebCamDevice("back", false) };
        try
        {
            camera.OpenWebCamTexture(results.Add);
            EngineHost.Run(0.3f);
            Assert.Single(results);
            WebCamTexture texture = camera.GetWebCamera();
            Assert.True(texture.isPlaying);
            Assert.Equal("back", texture.deviceName);
            EngineHost.Run(0.2f);
            Assert.Equal(new[] { false, true }, results);
            camera.CloseWebCamTexture();
            Assert.False(texture.isPlaying);
            Assert.Null(camera.GetWebCamera());
        }
        finally
        {
            // Resets the device list even when an assertion fails.
            WebCamTexture.devices = new WebCamDevice[0];
            Object.Destroy(camera.gameObject);
        }
    }

    [Fact]
    public void Singletons()
    {
        // Instance is stable, and constructing another OnlyOne with new throws SingletonException.
        Assert.Same(OnlyOne.Instance, OnlyOne.Instance);
        Assert.Throws<SingletonException>(() => new OnlyOne());

        Shared.Boot();
        // SingletonMono creates the object on demand and moves it into the DontDestroyOnLoad
        // scene. A component added by hand becomes the instance and is moved there too.
        MonoOne made = MonoOne.Instance;
        Assert.Same(made, MonoOne.Instance);
        Assert.Equal("DontDestroyOnLoad", made.gameObject.scene.name);
        MonoFound placed = new GameObject("MonoFound").AddComponent<MonoFound>();
        Assert.Same(placed, MonoFound.Instance);
        Assert.Equal("DontDestroyOnLoad", placed.gameObject.scene.name);
    }
}
