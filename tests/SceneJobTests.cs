/*
 * Drives whole scenes of a booted player, started with either a scene name or a panorama type.
 * Tests act through typed commands and taps, then read the native calls the player prints as
 * "native: ..." lines. SceneKit gathers reflection and dynamic helpers that reach objects in the
 * player's load context. The test's own UnityEngine types are distinct from the player's, so
 * touches and texture callbacks are built from types looked up through Booted.Type. Each test also
 * checks that the output holds no "exception".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

static class SceneKit
{
    /// <summary>
    /// Any covers both public and private instance members.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public static object Field(object target, string name)
    {
        // Walks up the base types with DeclaredOnly, because GetField on a derived type does not
        // find a base class's private field. The first match wins, and MissingMemberException is
        // thrown if no class in the chain declares the name.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (field != null) return field.GetValue(target);
        }
        throw new MissingMemberException(name);
    }

    public static object Invoke(object target, string name, params object[] args)
    {
        return target.GetType().GetMethod(name, Any).Invoke(target, args);
    }

    public static dynamic Component(Booted app, string objectName, string type)
    {
        return app.Find(objectName).GetComponent(app.Type(type));
    }

    public static dynamic Singleton(Booted app, string type)
    {
        // Closes the player's Singleton`1 over the named type so its static Instance can be read.
        return app.Type("Singleton`1").MakeGenericType(app.Type(type)).GetProperty("Instance").GetValue(null);
    }

    public static string Scene(Booted app)
    {
        return app.Call("UnityEngine.SceneManagement.SceneManager", "GetActiveScene").name;
    }

    public static void Run(Booted app, float seconds)
    {
        app.Call("UnityEngine.EngineHost", "Run", seconds);
    }

    public static void Press(Booted app, string name)
    {
        // Press returns whether the click was taken, and the object's name serves as the assertion
        // message.
        Assert.True((bool)Component(app, name, "UnityEngine.UI.Button").Press(), name);
    }

    public static List<string> ActiveChildren(Booted app, string name)
    {
        dynamic t = app.Find(name).transform;
        List<string> names = new List<string>();
        // Lists only active direct children, in sibling order.
        for (int i = 0; i < (int)t.childCount; i++)
        {
            if ((bool)t.GetChild(i).gameObject.activeSelf) names.Add((string)t.GetChild(i).name);
        }
        return names;
    }

    public static string Text(Booted app, string name)
    {
        return (string)Component(app, name, "UnityEngine.UI.Text").text;
    }

    public static float Y(Booted app, string name)
    {
        return (float)app.Find(name).transform.localPosition.y;
    }

    public static float Angle(Booted app, string field)
    {
        // Reads a field of PanorCameraControl's instance, such as AngleX or AngleY.
        return (float)Field(app.Static("PanorCameraControl", "Instance"), field);
    }

    public static void Touch(Booted app, float x, float y, float dx, float dy, string phase)
    {
        Type type = app.Type("UnityEngine.Touch");
        Type vector = app.Type("UnityEngine.Vector2");
        // Builds the touch and its vectors from the player's UnityEngine types and sets them field
        // by field. It passes them as a one-element array to Input.SetTouches, then runs one frame
        // so the player reads them.
        object touch = Activator.CreateInstance(type);
        type.GetField("position").SetValue(touch, Activator.CreateInstance(vector, x, y));
        type.GetField("deltaPosition").SetValue(touch, Activator.CreateInstance(vector, dx, dy));
        type.GetField("phase").SetValue(touch, Enum.Parse(app.Type("UnityEngine.TouchPhase"), phase));
        Array touches = Array.CreateInstance(type, 1);
        touches.SetValue(touch, 0);
        app.Call("UnityEngine.Input", "SetTouches", touches);
        app.Call("UnityEngine.EngineHost", "Frame");
    }

    public static void Drag(Booted app, float x, float y, float dx, float dy)
    {
        // A drag is three frames: Began at the start point, Moved carrying the whole delta, and
        // Ended at the end point.
        Touch(app, x, y, 0, 0, "Began");
        Touch(app, x + dx, y + dy, dx, dy, "Moved");
        Touch(app, x + dx, y + dy, 0, 0, "Ended");
    }

    public static int Count(string text, string part)
    {
        // Escaping makes part match literally, so each exact occurrence is counted.
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    /// <summary>
    /// Generic so the delegate can be Action&lt;string, T&gt; over the player's Texture2D. Each
    /// call adds two entries, the result and then the texture.
    /// </summary>
    public static Action<string, T> Sink<T>(List<object> got)
    {
        return (result, texture) =>
        {
            got.Add(result);
            got.Add(texture);
        };
    }

    public static Delegate PictureSink(Booted app, List<object> got)
    {
        // Closes Sink over the player's Texture2D, so the delegate has the exact type the player's
        // ThreadLoadPicture expects.
        return (Delegate)typeof(SceneKit).GetMethod("Sink").MakeGenericMethod(app.Type("UnityEngine.Texture2D")).Invoke(null, new object[] { got });
    }
}

public class SceneJobTests
{
    [Fact]
    public void StartUp()
    {
        Booted app = new Booted("--scene", "None");
        Assert.DoesNotContain("exception", app.Output);
        // Booting with scene None asks native for a scene name exactly once, puts the managers on
        // AppManager and ends in Main.
        Assert.Equal(1, SceneKit.Count(app.Output, "native: RequestSceneName"));
        dynamic root = app.Find("AppManager");
        foreach (string manager in new[] { "ResourceManager", "NetWorkManager", "ThreadManager", "ObjectPoolManager", "PanelManager", "GameLogicManager" })
        {
            Assert.NotNull(root.GetComponent(app.Type(manager)));
        }
        Assert.Equal("Prefabs/PanoramaSphere", (string)app.Static("GameLogicManager", "Ins").GetAssetData("PanoramaSphere").Path);
        Assert.Equal("Main", SceneKit.Scene(app));
    }

    [Fact]
    public void SceneJump()
    {
        Booted app = new Booted("--scene", "None");
        dynamic manager = app.Static("AppManager", "Ins");
        // Neither "false" nor null moves the player out of Main.
        manager.RequestSceneNameCallBack("false");
        manager.RequestSceneNameCallBack(null);
        SceneKit.Run(app, 1);
        Assert.Equal("Main", SceneKit.Scene(app));
        // An undo step added before the jump to PanoramaView is still the single counted step
        // afterwards.
        SceneKit.Singleton(app, "StupUndoManager").AddStackStup(new Action(() => { }), false);
        manager.RequestSceneNameCallBack("PanoramaView");
        SceneKit.Run(app, 1);
        Assert.Equal("PanoramaView", SceneKit.Scene(app));
        Assert.True((bool)manager.IsChangeSceneDown);
        Assert.Equal(1, (int)SceneKit.Singleton(app, "StupUndoManager").GetStupCount());
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void PathPanorama()
    {
        Booted app = new Booted("--type", "Path");
        // "dump" lists objects with their texture or sprite name and size.
        string dump = app.Run("dump");
        Assert.Contains("PanoramaSphere texture=panoramatest 2048x1024", dump);
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void GroupPanorama()
    {
        Booted app = new Booted("--type", "Group");
        string info = SceneKit.Text(app, "PanorInfoTxt");
        Assert.Contains("标题: 噢一生一世", info);
        Assert.Contains("户型: 1室1厅1卫", info);
        Assert.Equal(3, SceneKit.ActiveChildren(app, "Content").Count);
        Assert.Contains("PanoramaSphere texture=1540972431_2018-10-3115:53:51:8420 2048x1024", app.Run("dump"));

        string second = "PANAO2018-10-31+14:31:54.jpg";
        // Tapping the second item switches the texture and tints that item as selected, while the
        // others keep the plain tint.
        Assert.Contains("PanoramaSphere texture=1540972354_2018-10-3115:52:34:0110 2048x1024", app.Run("tap " + second + "\ndump"));
        foreach (string item in SceneKit.ActiveChildren(app, "Content"))
        {
            dynamic color = SceneKit.Component(app, item, "UnityEngine.UI.Image").color;
            float[] expected = item == second ? new[] { 0f, 160 / 255f, 240 / 255f, 158 / 255f } : new[] { 1f, 1f, 1f, 186 / 255f };
            Assert.Equal(expected, new[] { (float)color.r, (float)color.g, (float)color.b, (float)color.a });
        }

        // SceneSelectBtn slides the strip and the top info panel down by the strip's own height,
        // and a second tap returns them.
        float strip = SceneKit.Y(app, "SwitchImageScrollView"), top = SceneKit.Y(app, "PanorInfoTopPanel");
        float height = (float)SceneKit.Component(app, "SwitchImageScrollView", "UnityEngine.RectTransform").rect.height;
        app.Run("tap SceneSelectBtn");
        Assert.Equal(strip - height, SceneKit.Y(app, "SwitchImageScrollView"), 2);
        Assert.Equal(top - height, SceneKit.Y(app, "PanorInfoTopPanel"), 2);
        app.Run("tap SceneSelectBtn");
        Assert.Equal(strip, SceneKit.Y(app, "SwitchImageScrollView"), 2);
        Assert.Equal(top, SceneKit.Y(app, "PanorInfoTopPanel"), 2);

        float bar = SceneKit.Y(app, "SwitchPanoramaPanel");
        // ShowAllButton moves SwitchPanoramaPanel by the height of ButtomPanel, and "wait 1" gives
        // the movement time. Hiding and showing again leaves the strip where it was.
        float barHeight = (float)SceneKit.Component(app, "ButtomPanel", "UnityEngine.RectTransform").rect.height;
        app.Run("tap ShowAllButton\nwait 1");
        Assert.Equal(bar - barHeight, SceneKit.Y(app, "SwitchPanoramaPanel"), 2);
        app.Run("tap ShowAllButton\nwait 1");
        Assert.Equal(bar, SceneKit.Y(app, "SwitchPanoramaPanel"), 2);
        Assert.Equal(strip, SceneKit.Y(app, "SwitchImageScrollView"), 2);
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void StreetPanorama()
    {
        Booted app = new Booted("--type", "Street");
        Assert.Contains("PanoramaSphere texture=street_0 2048x1024", app.Run("dump"));
        Assert.Equal(new[] { "EastArrow" }, SceneKit.ActiveChildren(app, "StreetDirArrows"));
        Assert.NotNull(app.Find("StroePoint_3"));


        app.Run("drag 30 -20\nwait 1");
        // The camera angles after the drag are saved as a string to compare after the round trip
        // into store 3 and back.
        string angles = (string)app.Find("PanorCamera").transform.localEulerAngles.ToString();
        string store = app.Run("tap StroePoint_3\nwait 2\ndump");
        Assert.Contains("native: RequestPanoramaInfo 3", store);
        Assert.Contains("PanoramaSphere texture=3_1 2048x1024", store);
        Assert.Contains("PanoramaSphere texture=street_0 2048x1024", app.Run("tap ViewBackBtn\nwait 2\ndump"));
        Assert.Equal(angles, (string)app.Find("PanorCamera").transform.localEulerAngles.ToString());
        Assert.Equal(new[] { "EastArrow" }, SceneKit.ActiveChildren(app, "StreetDirArrows"));

        // EastArrow moves on to street_1, which shows both the east and the north arrow.
        Assert.Contains("PanoramaSphere texture=street_1 2048x1024", app.Run("tap EastArrow\ndump"));
        Assert.Equal(new[] { "EastArrow", "NorthArrow" }, SceneKit.ActiveChildren(app, "StreetDirArrows"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void StorePanorama()
    {
        Booted app = new Booted("--type", "Store");
        Assert.Equal(new[] { "1_2", "61", "62" }, SceneKit.ActiveChildren(app, "DetailProductPointRoot"));
        Assert.Contains("native: RequestProductDetailInfo 61", app.Run("tap 61"));
        dynamic card = app.Find("ProductShowPanel").transform.localPosition;
        // The product card opens to the right of and below its parent's origin.
        Assert.True((float)card.x > 0 && (float)card.y < 0);
        Assert.Equal("北欧简约风格实木餐桌椅组合一桌四椅家用小户型饭桌套装...", SceneKit.Text(app, "GoodsName"));
        Assert.Equal("159.00", SceneKit.Text(app, "GoodsPriceSpecial"));
        Assert.Equal("199.00", SceneKit.Text(app, "GoodsPriceOriginal"));
        Assert.Equal("01", SceneKit.Text(app, "NumText"));
        string dump = app.Run("dump");
        Assert.Contains("GoodsPanel sprite=buoy1 ", dump);
        Assert.Contains("GoodsImageBtn sprite=61 400x400", dump);
        // Taps inside the card ask native for the goods details of 61 and for store 3.
        Assert.Contains("native: ShowNativeGoodsDetailInfo 61", app.Run("tap ProductIntroInfoItem"));
        Assert.Contains("native: RequestStoreInfo 3", app.Run("tap InStoreBtn"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void ProductModel()
    {
        Booted app = new Booted("--scene", "ProductView");
        dynamic model = app.Find("ProductRoot/61(Clone)");
        Assert.NotNull(model.GetComponent(app.Type("ProductObjectCtrl")));
        app.Run("drag 100 0");
        // A 100-pixel drag leaves the model at 332 degrees of y rotation. Pinches of 400 and -2000
        // are checked against scale ranges.
        Assert.Equal(332f, (float)model.transform.localEulerAngles.y, 1);
        app.Run("pinch 400");
        Assert.InRange((float)model.transform.localScale.x, 1.45f, 1.51f);
        app.Run("pinch -2000");
        Assert.InRange((float)model.transform.localScale.x, 0.81f, 0.85f);

        app.Run("net off");
        // With the network off, reloading the scene ends in the ReLoadProduct panel and no model.
        // ReLoadBtn with the network back on restores the model.
        SceneKit.Component(app, "AppManager", "StartTest").TestProductViewScene();
        SceneKit.Run(app, 3);
        Assert.NotNull(app.Find("ReLoadProduct"));
        Assert.Null(app.Find("ProductRoot/61(Clone)"));
        app.Run("net on\ntap ReLoadBtn\nwait 1");
        Assert.Null(app.Find("ReLoadProduct"));
        Assert.NotNull(app.Find("ProductRoot/61(Clone)"));

        Assert.Contains("native: BackFromUnity", app.Run("tap BackBtn\nwait 2"));
        Assert.Equal("ExitScenes", SceneKit.Scene(app));
        object resources = SceneKit.Component(app, "AppManager", "ResourceManager");
        // Leaving ends in ExitScenes with no asset bundle still held by ResourceManager.
        Assert.Equal(0, (int)((dynamic)SceneKit.Field(resources, "m_LoadedAssetBundles")).Count);
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void BackAndExit()
    {
        Booted app = new Booted("--type", "Street");
        app.Run("tap StroePoint_3\nwait 2");
        // The first Escape from store 3 returns to the street without leaving. The second goes to
        // ExitScenes and empties undo steps, object pools and loaded panels. A third Escape there
        // still reports BackFromUnity.
        string back = app.Run("key Escape\nwait 2\ndump");
        Assert.Contains("PanoramaSphere texture=street_0 2048x1024", back);
        Assert.DoesNotContain("BackFromUnity", back);

        Assert.Contains("native: BackFromUnity", app.Run("key Escape\nwait 2"));
        Assert.Equal("ExitScenes", SceneKit.Scene(app));
        Assert.Equal(0, (int)SceneKit.Singleton(app, "StupUndoManager").GetStupCount());
        Assert.Equal(0, (int)((dynamic)SceneKit.Field(app.Static("ObjectPoolManager", "Ins"), "m_GameObjectPools")).Count);
        Assert.Equal(0, (int)((dynamic)SceneKit.Field(app.Static("PanelManager", "Ins"), "_DicAllLoadedPanel")).Count);

        Assert.Contains("native: BackFromUnity", app.Run("key Escape\nwait 2"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void PanoramaCamera()
    {
        Booted app = new Booted("--type", "Store");
        app.Run("drag 0 1000");
        // The vertical angle stops at 88 upward and -89 downward, however far the drag goes.
        Assert.Equal(88f, SceneKit.Angle(app, "AngleY"));
        app.Run("drag 0 -2000");
        Assert.Equal(-89f, SceneKit.Angle(app, "AngleY"));

        app.Call("UnityEngine.Screen", "SetResolution", 540, 960, true);
        // After resizing to 540x960 and resetting the camera, a 50 by 30 drag gives -10 and 6: 0.2
        // degree per pixel on each axis, with the horizontal sign reversed.
        app.Static("PanorCameraControl", "Instance").InitialCamera();
        SceneKit.Drag(app, 270, 480, 50, 30);
        Assert.Equal(-10f, SceneKit.Angle(app, "AngleX"), 1);
        Assert.Equal(6f, SceneKit.Angle(app, "AngleY"), 1);

        app.Run("pinch 2000");
        // Field of view stays between 35 and 80.
        Assert.Equal(35f, (float)SceneKit.Component(app, "PanorCamera", "UnityEngine.Camera").fieldOfView);
        app.Run("pinch -2000");
        Assert.Equal(80f, (float)SceneKit.Component(app, "PanorCamera", "UnityEngine.Camera").fieldOfView);

        app.Run("tap UsedGyroBtn");
        Assert.Equal("关闭", SceneKit.Text(app, "UsedGyroTxt"));
        app.Run("tap UsedGyroBtn");
        Assert.Equal("开启", SceneKit.Text(app, "UsedGyroTxt"));
        // Without a gyroscope, the button raises a toast lasting 1000 and the label stays
        // unchanged.
        Assert.Contains("native: showToast 当前设备没有陀螺仪 1000", app.Run("gyro off\ntap UsedGyroBtn"));
        Assert.Equal("开启", SceneKit.Text(app, "UsedGyroTxt"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void InfoTip()
    {
        Booted app = new Booted("--scene", "None");
        app.Static("GameLogicManager", "Ins").ShowMessageTip("网络不好");
        // The tip is still up after 1.2 seconds and gone by 1.7.
        SceneKit.Run(app, 1.2f);
        Assert.NotNull(app.Find("InfoTipPanel/InfoTipImg"));
        Assert.Equal("网络不好", SceneKit.Text(app, "InfoTipTxt"));
        SceneKit.Run(app, 0.5f);
        Assert.Null(app.Find("InfoTipPanel"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void ErrorBackToNative()
    {
        Booted app = new Booted("--scene", "None");
        dynamic manager = app.Static("AppManager", "Ins");
        // In Main the toast shows the seconds given as 2000, but no return to native follows. In
        // PanoramaView the return comes between 1.5 and 2.5 seconds after the call.
        manager.ErrorBackToNative("出错了", 2);
        SceneKit.Run(app, 3);
        Assert.Contains("native: showToast 出错了 2000", app.Output);
        Assert.DoesNotContain("BackFromUnity", app.Output);

        manager.RequestSceneNameCallBack("PanoramaView");
        SceneKit.Run(app, 1);
        manager.ErrorBackToNative("出错了", 2);
        SceneKit.Run(app, 1.5f);
        Assert.DoesNotContain("BackFromUnity", app.Output);
        SceneKit.Run(app, 1);
        Assert.Equal(1, SceneKit.Count(app.Output, "native: BackFromUnity"));
        Assert.Equal("ExitScenes", SceneKit.Scene(app));

        manager.RequestSceneNameCallBack("PanoramaView");
        SceneKit.Run(app, 1);
        // Called with defaults, it still adds a toast and a return to native, bringing each count
        // to two.
        manager.ErrorBackToNative();
        SceneKit.Run(app, 1);
        Assert.Equal(2, SceneKit.Count(app.Output, "native: BackFromUnity"));
        Assert.Equal(2, SceneKit.Count(app.Output, "native: showToast"));
        Assert.DoesNotContain("exception", app.Output);
    }

    [Fact]
    public void PicturesThroughNative()
    {
        Booted app = new Booted("--scene", "None");
        dynamic game = app.Static("GameLogicManager", "Ins");
        List<object> got = new List<object>();
        // The relative path is prefixed with the store's image URL and fetched through native. The
        // callback receives the result and a 400x400 texture.
        game.ThreadLoadPicture("catalog/product/61.jpg", "None/61", (dynamic)SceneKit.PictureSink(app, got));
        SceneKit.Run(app, 1);
        Assert.Contains("native: RequestPicture http://api.store.example/image/catalog/product/61.jpg", app.Output);
        Assert.Equal(2, got.Count);
        Assert.Equal(400, (int)((dynamic)got[1]).width);
        Assert.Equal(400, (int)((dynamic)got[1]).height);

        got.Clear();
        // An unknown picture yields request_error, a null texture and a tip.
        game.ThreadLoadPicture("catalog/product/none.jpg", "None/none", (dynamic)SceneKit.PictureSink(app, got));
        SceneKit.Run(app, 1);
        Assert.Equal(new object[] { "request_error", null }, got);
        Assert.Equal("请求异常，请稍后尝试！", SceneKit.Text(app, "InfoTipTxt"));
        Assert.DoesNotContain("exception", app.Output);
    }
}
