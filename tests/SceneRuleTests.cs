/*
 * Each test boots its own player as a Booted app, either with a named scene or with a panorama
 * type. The test reaches the app's singletons through dynamic calls and reflection, then drives it
 * with scripted Run commands such as tap, drag, wait and dump. SceneKit helpers step frames and
 * read components, texts and camera angles. Results are checked against the app's output text, the
 * objects that can be found and the angles AngleX and AngleY.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

public class SceneRuleTests
{
    [Fact]
    public void TexturePathForms()
    {
        Booted app = new Booted("--scene", "None");
        dynamic game = app.Static("GameLogicManager", "Ins");
        string server = (string)app.Static("AppConst", "picUrl");
        // A full URL comes back unchanged. A path starting with "image/" gets the picUrl prefix. A
        // bare path such as "catalog/a.png" gets both the prefix and "image/", so it also ends as
        // server + "image/catalog/a.png".
        Assert.Equal("https://cdn.example/a.png", (string)game.GetTexturePath("https://cdn.example/a.png"));
        Assert.Equal(server + "image/catalog/a.png", (string)game.GetTexturePath("image/catalog/a.png"));
        Assert.Equal(server + "image/catalog/a.png", (string)game.GetTexturePath("catalog/a.png"));
    }

    /// <summary>
    /// Each row pairs a bad panorama payload with the toast text expected. The "STREET" marker in a
    /// payload is replaced by the contents of PanoStreet.json before the payload is sent.
    /// </summary>
    [Theory]
    [InlineData("", "Prase node error! 1000")]
    [InlineData("x{}", "Prase node error! 1000")]
    [InlineData("4{\"panorama\":[],\"panoarrow\":[]}", "网络异常全景图信息 2000")]
    [InlineData("4{oops", "网络异常全景图信息 2000")]
    [InlineData("2{oops", "解析数据错误! 2000")]
    [InlineData("3STREET", "数据解析错误!! 1000")]
    [InlineData("37_STREET", "获取街道全景数据失败! 1000")]
    public void BadPanoramaDataGoesBackToNative(string payload, string toast)
    {
        Booted app = new Booted("--scene", "None");
        string street = File.ReadAllText(Path.Combine((string)app.Player.Root, "src", "StreamingAssets", "PanoStreet.json"));
        dynamic manager = app.Static("AppManager", "Ins");
        // The scene name callback runs before ShowPanoramaFunc, so the payload reaches a manager
        // that already targets PanoramaView.
        manager.RequestSceneNameCallBack("PanoramaView");
        manager.ShowPanoramaFunc(payload.Replace("STREET", street));
        SceneKit.Run(app, 4);
        // Every bad payload must show its toast and return to native, and nothing may log an
        // exception.
        Assert.Contains("native: showToast " + toast, app.Output);
        Assert.Contains("native: BackFromUnity", app.Output);
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void CardPriceAndNameRules()
    {
        Booted app = new Booted("--type", "Store");
        app.Run("tap 61");
        dynamic card = SceneKit.Component(app, "ProductIntroInfoItem", "ProductIntroInfoItem");
        // Each case lists price, special price and the expected shown text. For example, "false"
        // with "0.00" shows "暂无", and "false" with "159.00" shows "159.00".
        foreach (string[] c in new[] { new[] { "199.00", "false", "199.00" }, new[] { "199.00", "", "199.00" }, new[] { "199.00", "0.00", "199.00" }, new[] { "false", "0.00", "暂无" }, new[] { "false", "159.00", "159.00" } })
        {
            // Setting a valid pair first puts the card in a known state, so each case starts from
            // the same text rather than from the previous row's.
            SceneKit.Invoke(card, "ShowPrice", "199.00", "159.00");
            SceneKit.Invoke(card, "ShowPrice", c[0], c[1]);
            Assert.Equal(c[2], SceneKit.Text(app, "GoodsPriceSpecial"));
            // In every case the original price label must be absent.
            Assert.Null(app.Find("GoodsPriceOriginal"));
        }

        // A name of 26 characters comes back whole. At 27 characters it comes back as the first 26
        // plus "...".
        string name26 = new string('椅', 26);
        Assert.Equal(name26, (string)SceneKit.Invoke(card, "ShowGoodsName", name26));
        Assert.Equal(name26 + "...", (string)SceneKit.Invoke(card, "ShowGoodsName", name26 + "桌"));
    }

    [Fact]
    public void VerticalAngleFoldsThenClamps()
    {
        Booted app = new Booted("--type", "Store");
        dynamic camera = app.Static("PanorCameraControl", "Instance");
        // Each drag starts from a fresh InitialCamera. A 3000 px drag ends at -60, 7000 px at -20
        // and -4000 px at -40, all within one decimal.
        foreach ((int dy, float angle) in new[] { (3000, -60f), (7000, -20f), (-4000, -40f) })
        {
            camera.InitialCamera();
            app.Run("drag 0 " + dy);
            Assert.Equal(angle, SceneKit.Angle(app, "AngleY"), 1);
        }
        // In a Street panorama the same kind of drag stops at 25. After tapping StroePoint_3 and
        // waiting two seconds, a drag reaches 88.
        Booted street = new Booted("--type", "Street");
        street.Run("drag 0 1000");
        Assert.Equal(25f, SceneKit.Angle(street, "AngleY"));
        street.Static("PanorCameraControl", "Instance").InitialCamera();
        street.Run("wait 0.1\ntap StroePoint_3\nwait 2\ndrag 0 1000");
        Assert.Equal(88f, SceneKit.Angle(street, "AngleY"));
    }

    [Theory]
    [InlineData("Group", true)]
    [InlineData("Store", true)]
    [InlineData("Street", false)]
    [InlineData("Path", false)]
    public void AutoRotationByKind(string kind, bool turns)
    {
        Booted app = new Booted("--type", kind);
        float x = SceneKit.Angle(app, "AngleX");
        app.Run("wait 1");
        // A turn counts as auto rotation only if AngleX grows by more than one degree within a
        // one-second wait.
        Assert.Equal(turns, SceneKit.Angle(app, "AngleX") > x + 1);
    }

    [Fact]
    public void HotspotsAfterDropIn()
    {
        Booted app = new Booted("--type", "Store");
        SceneKit.Press(app, "1_2");
        SceneKit.Run(app, 0.3f);
        // Within 0.3 s of pressing 1_2 the camera is tilted past 30 and hotspot 63 is still
        // missing. After 1.5 s more, texture 3_2 is loaded and both hotspots are shown.
        Assert.True(SceneKit.Angle(app, "AngleY") > 30);
        Assert.Null(app.Find("63"));
        SceneKit.Run(app, 1.5f);
        Assert.Contains("PanoramaSphere texture=3_2 2048x1024", app.Run("dump"));
        Assert.NotNull(app.Find("63"));
        Assert.NotNull(app.Find("2_1"));
    }

    [Fact]
    public void HotspotsReturnWhenCardLeavesView()
    {
        Booted app = new Booted("--type", "Store");
        app.Run("tap 61");
        // Opening card 61 hides hotspot 62. Two drags right and two back bring it back, and it can
        // then still be tapped.
        Assert.Null(app.Find("62"));
        app.Run("drag 900 0\ndrag 900 0\ndrag -900 0\ndrag -900 0");
        Assert.NotNull(app.Find("62"));
        app.Run("tap 1_2\nwait 2");
        Assert.Contains("PanoramaSphere texture=3_2 2048x1024", app.Run("dump"));
    }

    [Fact]
    public void NoTurnWhileOverUI()
    {
        Booted app = new Booted("--type", "Path");
        dynamic button = app.Find("ViewBackBtn").transform.position;
        float x = SceneKit.Angle(app, "AngleX");
        // A drag that starts over the back button leaves AngleX unchanged. The same 30 px drag
        // from the screen centre lowers AngleX by 3.
        SceneKit.Drag(app, (float)button.x, (float)button.y, 30, 0);
        Assert.Equal(x, SceneKit.Angle(app, "AngleX"));
        SceneKit.Drag(app, 540, 960, 30, 0);
        Assert.Equal(x - 3, SceneKit.Angle(app, "AngleX"), 2);
    }

    [Fact]
    public void HotspotsFollowTheirAnchorsAndGoWithThem()
    {
        Booted app = new Booted("--type", "Store");
        dynamic manager = app.Static("PanoramaManager", "Instance");
        // Auto rotation is turned off so the camera holds still while the hotspot's screen
        // position is compared with its anchor's.
        manager.IsAutoRotate = false;
        app.Find("DetailProductPointRoot").transform.localPosition = (dynamic)Activator.CreateInstance(app.Type("UnityEngine.Vector3"), 100f, 50f, 0f);
        app.Run("wait 0.1");
        dynamic anchor = app.Find("world_61");
        dynamic screen = app.Static("UnityEngine.Camera", "main").WorldToScreenPoint(anchor.transform.position);
        dynamic hotspot = app.Find("61").transform.position;
        Assert.Equal((float)screen.x, (float)hotspot.x, 1);
        Assert.Equal((float)screen.y, (float)hotspot.y, 1);

        // Destroying the anchor must also remove hotspot 61 from the root.
        app.Call("UnityEngine.Object", "Destroy", anchor);
        app.Run("wait 0.1");
        Assert.Null(app.Find("DetailProductPointRoot").transform.Find("61"));

        object store = manager.currPanorama;
        // The private currBtn field is set to "62" and that hotspot is moved to the screen centre.
        // The detail callback must then turn auto rotation back on without logging an exception.
        store.GetType().GetField("currBtn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(store, "62");
        app.Find("62").transform.position = (dynamic)Activator.CreateInstance(app.Type("UnityEngine.Vector3"), 540f, 960f, 0f);
        ((dynamic)store).ProductDetailInfoCallBack(File.ReadAllText(Path.Combine((string)app.Player.Root, "src", "StreamingAssets", "GoodsDetail.json")));
        Assert.True((bool)manager.IsAutoRotate);
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void PanoramaBuildsAgainAfterClear()
    {
        Booted app = new Booted("--type", "Path");
        dynamic manager = app.Static("PanoramaManager", "Instance");
        manager.ClearPanorama();
        // After ClearPanorama, one short wait runs before the sphere is rebuilt and the local
        // image is loaded into it.
        app.Run("wait 0.1");
        manager.CreatPanora(true, false);
        manager.ShowLocalPanorama(Path.Combine((string)app.Player.Root, "src", "StreamingAssets", "panoramatest.jpg"));
        Assert.Contains("PanoramaSphere texture=panoramatest 2048x1024", app.Run("wait 2\ndump"));
        Assert.DoesNotContain("exception", app.Output);
    }
}
