/*
 * Checks single rules of the framework's networking, bundle list parsing, undo stack and panels,
 * often by invoking private methods through reflection with the Private flags. Tests use either
 * the in-process facade from Shared.Boot or a fresh Booted player driven by typed commands such as
 * "net off", "wait 2" and "tap ConfirmBtn". Internet reachability, which one test switches off, is
 * restored in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class FrameworkRuleTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Theory]
    [InlineData("a/b/photo", "a/b/photo.png")]
    [InlineData("a/b/x.jpg", "a/b/x.jpg")]
    [InlineData("X.JPG", "X.JPG")]
    [InlineData("p.jpeg", "p.jpeg")]
    [InlineData("shots.png/photo", "shots.png/photo.png")]
    public void PictureCacheNameGetsPngUnlessItHasAPictureSuffix(string name, string cached)
    {
        // AddPictureSuffix keeps a name whose last segment already ends in a picture suffix such
        // as .jpg or .jpeg, in any case, and otherwise appends .png. So "shots.png/photo" still
        // gains .png, because the directory part does not count.
        NetWorkManager net = Shared.Boot().GetManager<NetWorkManager>();
        Assert.Equal(cached, typeof(NetWorkManager).GetMethod("AddPictureSuffix", Private).Invoke(net, new object[] { name }));
    }

    [Theory]
    [InlineData("http://api.test/index.php", false, "{\"code\":200}")]
    [InlineData("http://api.test/none.php", false, NetWorkManager.REQUEST_ERROR)]
    [InlineData("http://api.test/none.php", true, NetWorkManager.REQUEST_ERROR)]
    public void RequestErrorWinsOverTimeout(string url, bool overTime, string result)
    {
        Shared.ServeTestData();
        // One frame lets the WWW finish before OnHttpRespond reads it. A failed request reports
        // REQUEST_ERROR whether or not IsOverTime is set.
        HttpPackge package = new HttpPackge { WWWObject = new WWW(url), IsOverTime = overTime };
        EngineHost.Frame();
        string got = null;
        typeof(NetWorkManager).GetMethod("OnHttpRespond", Private).Invoke(NetWorkManager.Ins, new object[] { package, (Action<string>)(r => got = r) });
        Assert.Equal(result, got);
    }

    [Fact]
    public void PictureWithoutNetworkFailsAtOnceWithTip()
    {
        Shared.Boot();
        Application.internetReachability = NetworkReachability.NotReachable;
        List<string> results = new List<string>();
        try
        {
            // Without network, the callback runs before ThreadLoadPicture returns, with no frame
            // in between. It gives request_error and a null texture, and a tip is shown.
            NetWorkManager.Ins.ThreadLoadPicture("http://files.test/pic.png", "t2-offline", (r, t) => results.Add(r + " " + (t == null)));
            Assert.Equal(new[] { "request_error True" }, results);
            Assert.Equal("请检查网络连接!!", GameObject.Find("InfoTipTxt").GetComponent<UnityEngine.UI.Text>().text);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Two seconds of engine time close the tip, so the check after finally finds no
            // InfoTipTxt.
            EngineHost.Run(2);
        }
        Assert.Null(GameObject.Find("InfoTipTxt"));
    }

    [Fact]
    public void LocalPictureLoadReportsOnce()
    {
        Shared.Boot();
        string dir = Util.DataPath + "t2-local/";
        Directory.CreateDirectory(dir);
        List<string> got = new List<string>();
        // The file does not exist when the load starts and is copied in after one frame. Within
        // 0.5 seconds the callback must fire exactly once, reporting success.
        NetWorkManager.Ins.ThreadLoadLocalPicture(dir + "late.png", (r, t) => got.Add("late " + r));
        EngineHost.Frame();
        File.Copy(Path.Combine(Shared.WebRoot, "files.test/pic.png"), dir + "late.png", true);
        EngineHost.Run(0.5f);
        Assert.Equal(new[] { "late request_success" }, got);
    }

    [Fact]
    public void UndoStepsRunNewestFirstAndReverse()
    {
        StupUndoManager undo = Singleton<StupUndoManager>.Instance;
        undo.ClearStupStack();
        List<string> ran = new List<string>();
        undo.AddStackStup(() => ran.Add("a"));
        undo.AddStackStup(() => ran.Add("b"));
        // Undo runs b, then a, and a third undo on the empty stack does nothing. Both undone steps
        // move to the reverse stack (count 2). StupReverseUndo puts one back without running it,
        // and the next undo runs "a" again.
        undo.StupUndo();
        undo.StupUndo();
        undo.StupUndo();
        Assert.Equal(new[] { "b", "a" }, ran);
        Assert.Equal(2, undo.GetStupReverseCount());
        undo.StupReverseUndo();
        undo.StupUndo();
        Assert.Equal(new[] { "b", "a", "a" }, ran);
        // After the undo that runs "r", one step is still counted, and the next undo runs "a".
        undo.AddStackStup(() => ran.Add("r"), true);
        undo.StupUndo();
        Assert.Equal(1, undo.GetStupCount());
        undo.StupUndo();
        Assert.Equal(new[] { "b", "a", "a", "r", "a" }, ran);
        undo.ClearStupStack();
    }

    [Fact]
    public void BundleListShortLinesAndDataPath()
    {
        Shared.Boot();
        // Size and md5 may be left off a line and then come out null. A path starting with
        // Util.DataPath loses that prefix, leaving "dl/".
        string text = "only.ab\n" + Util.DataPath + "dl/sized.ab|7\nflat|1|m\n";
        List<AssetData> list = AssetsDataParse.txtDateParseList(text, null);
        Assert.Equal(new[] { "only||null|null", "sized|dl/|7|null", "flat||1|m" }, list.ConvertAll(a => a.Name + "|" + a.Path + "|" + (a.Size ?? "null") + "|" + (a.ABMD5 ?? "null")));
    }

    [Theory]
    [InlineData("dir\\a.b.c", "a.b")]
    [InlineData("x/y/plain", "plain")]
    [InlineData("plain", "plain")]
    [InlineData("g_17.unity3d", "g_17")]
    public void RemoveFileSuffixKeepsTheBareName(string path, string name)
    {
        // Only the last suffix and any directory, split on either slash, are removed: "dir\\a.b.c"
        // gives "a.b".
        Assert.Equal(name, AssetsDataParse.RemoveFileSuffix(path));
    }

    [Fact]
    public void ResourceUpdateWithoutInternetUsesLocalListOrExits()
    {
        Booted app = new Booted("--scene", "None");
        string data = app.Player.DataDir + "/t2/";
        Directory.CreateDirectory(data);
        // Copying list.json into the player's t2 data folder gives the update a local list.
        File.Copy(Path.Combine(Shared.WebRoot, "assets.example/unity3d/GameAsset/Android/t2/list.json"), data + "list.json");
        app.Run("net off");
        dynamic update = Shared.Manager(app, "ResourceUpdateManager");
        int done = 0;
        // With the network off and a local list present, the update completes once from that list
        // and does not download diff.txt.
        update.CheckUpdateAsset(Shared.ListInfo(app, "list.json", () => done++));
        app.Run("wait 1");
        Assert.Equal(1, done);
        Assert.Equal("diff.txt", (string)update.GetAssetData("diff").ABName);
        Assert.False(File.Exists(data + "diff.txt"));

        // With no local "none.json" either, a tip is shown, and within 3 seconds the player goes
        // back to native without calling done.
        update.CheckUpdateAsset(Shared.ListInfo(app, "none.json", () => done++));
        Assert.Equal("请检查网络!!", (string)app.Find("InfoTipTxt").GetComponent(app.Type("UnityEngine.UI.Text")).text);
        string output = app.Run("wait 3");
        Assert.Contains("native: BackFromUnity", output);
        Assert.Equal(1, done);
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void ResourceUpdateOnMobileNetworkWaitsForConfirm()
    {
        Booted app = new Booted("--scene", "None");
        string data = Shared.OutdatedUpdateFolder(app);
        // On a mobile network the update waits behind HintMobileNetPanel and downloads nothing.
        // Once ConfirmBtn is tapped, the panel closes and diff.txt is updated.
        app.Run("net mobile");
        int done = 0;
        Shared.Manager(app, "ResourceUpdateManager").CheckUpdateAsset(Shared.ListInfo(app, "list.json", () => done++));
        app.Run("wait 2");
        Assert.NotNull(app.Find("HintMobileNetPanel"));
        Assert.Equal(0, done);
        Assert.NotEqual("new", Shared.Read(data + "diff.txt"));
        app.Run("tap ConfirmBtn");
        Assert.True(Shared.Until(app, () => done == 1 && Shared.Read(data + "diff.txt") == "new"));
        Assert.Equal(1, done);
        Assert.Null(app.Find("HintMobileNetPanel"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void StackedPanelsPopInReverseOrder()
    {
        Booted app = new Booted("--scene", "None");
        dynamic panels = Shared.Manager(app, "PanelManager");
        string[] names = { "InfoTipPanel", "HintMobileNetPanel", "LoadWaitpanel" };
        List<dynamic> stack = new List<dynamic>();
        foreach (string name in names)
        {
            stack.Add(panels.GetPanel(name));
            Shared.SetPanelType(app, stack[stack.Count - 1], "CanToStack");
            panels.OpenPanel(name);
        }
        Func<string> shown = () => string.Concat(stack.ConvertAll(p => (bool)p.gameObject.activeSelf ? "1" : "0"));
        // Three CanToStack panels opened in order leave only the top one, LoadWaitpanel, shown.
        // Opening it again keeps the stack count at 3.
        Assert.Equal("001", shown());
        panels.OpenPanel("LoadWaitpanel");
        Assert.Equal("001" + 3, shown() + (int)panels.GetPanelStackCount());
        List<string> steps = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            panels.PopUIPanel();
            // Each step records which of the three panels are shown, followed by the stack count.
            // Each pop shows the panel below, and the fourth pop on an empty stack changes
            // nothing.
            steps.Add(shown() + (int)panels.GetPanelStackCount());
        }
        Assert.Equal(new[] { "0102", "1001", "0000", "0000" }, steps);
    }

    [Fact]
    public void SpinnerTurnsAndClickedButtonRestsForItsInterval()
    {
        Booted app = new Booted("--scene", "None");
        dynamic wait = Shared.Manager(app, "PanelManager").OpenPanel("LoadWaitpanel");
        dynamic image = wait.transform.Find("LoadWaitImage");
        float before = (float)image.localEulerAngles.z;
        app.Call("UnityEngine.EngineHost", "Frame");
        // One frame turns the spinner by -3 degrees, and DeltaAngle measures that across the 0/360
        // wrap.
        Assert.Equal(-3f, (float)app.Call("UnityEngine.Mathf", "DeltaAngle", before, (float)image.localEulerAngles.z), 3);

        dynamic go = Activator.CreateInstance(app.Type("UnityEngine.GameObject"), "T2Button");
        dynamic button = go.AddComponent(app.Type("UnityEngine.UI.Button"));
        go.AddComponent(app.Type("LimitClickBtnTime"));
        // LimitClickBtnTime refuses a second press at once and again at 0.3 seconds, but accepts
        // one at 0.45 seconds, so its rest ends between those times.
        List<bool> pressed = new List<bool> { (bool)button.Press(), (bool)button.Press() };
        app.Run("wait 0.3");
        pressed.Add((bool)button.Press());
        app.Run("wait 0.15");
        pressed.Add((bool)button.Press());
        Assert.Equal(new[] { true, false, false, true }, pressed);
        Assert.DoesNotContain("exception", app.Output);
    }
}
