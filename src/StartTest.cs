/*
 * Test driver that feeds the app canned panorama and product data. Awake subscribes to three named
 * messages, and OnDestroy removes the same handler pairs. A test runs when StartComplete arrives,
 * or when a public test method is called while AppManager.Ins.IsCanRuning. It reports the scene
 * name to AppManager, then passes either a type-prefixed string to ShowPanoramaFunc or a
 * store_product string to ShowProductFunc. Store, street and detail data are read from JSON files
 * under Util.AppContentPath(), while group data comes from an embedded string.
 */
using UnityEngine;

public class StartTest : Base
{
    public enum TestScene
    {
        None,
        PanoramaView,
        ProductView,
    }

    //点击的街区
    [HideInInspector]
    public int StartStreetId = 0;
    //测试的类型
    [HideInInspector]
    public TestScene Scene = TestScene.PanoramaView;
    /// <summary>
    /// Picks which panorama builder TestPanoramaViewScene runs; None or an unlisted value sends no
    /// data.
    /// </summary>
    [HideInInspector]
    public PanorDataType TestType = PanorDataType.Street;
    /// <summary>
    /// StoreId and productId make the product key; the defaults give "3_61".
    /// </summary>
    [HideInInspector]
    public int StoreId = 3;
    [HideInInspector]
    public int productId = 61;

    /// <summary>
    /// Embedded group JSON with percent-encoded text, sent after a "2" prefix by TestPanoramaGroup.
    /// </summary>
    private string groupInfo = "{\r\n\t\"panoramaTItle\": \"%E5%99%A2%E4%B8%80%E7%94%9F%E4%B8%80%E4%B8%96\",\r\n\t\"panoramaAdress\": \"%E4%BA%86%E4%B8%AA%E5%BA%95\u0087\",\r\n\t\"panoramaImageArry\": [{\r\n\t\t\"imageName0\": \"1540972431_2018-10-3115%3A53%3A51%3A8420.png\",\r\n\t\t\"imageUrl0\": \"catalog%2Fuser_upload%2Fcustomer_panorama%2F1540972431_2018-10-3115%3A53%3A51%3A8420.png\",\r\n\t\t\"indexSelect\": \"1\",\r\n\t\t\"imageSelect\": \"1\",\r\n    \"imageUrlSmall0\" : \"cache%2Fcatalog%2Fuser_upload%2Fcustomer_panorama%2F1540972431_2018-10-3115%3A53%3A51%3A8420-400x200.png\"\r\n  }, {\r\n\t\t\"imageName1\": \"PANAO2018-10-31%2B14%3A31%3A54.jpg\",\r\n\t\t\"imageUrl1\": \"catalog%2Fuser_upload%2Fcustomer_panorama%2F1540972354_2018-10-3115%3A52%3A34%3A0110.png\",\r\n\t\t\"indexSelect\": \"2\",\r\n\t\t\"imageSelect\": \"1\",\r\n\"imageUrlSmall1\" : \"cache%2Fcatalog%2Fuser_upload%2Fcustomer_panorama%2F1540972354_2018-10-3115%3A52%3A34%3A0110-400x200.png\"\r\n\t}, {\r\n\t\t\"imageUrl2\": \"catalog%2Fuser_upload%2Fcustomer_panorama%2F1540972354_2018-10-3115%3A52%3A34%3A0121.png\",\r\n\t\t\"imageName2\": \"PANAO2018-10-31%2B14%3A23%3A54.jpg\",\r\n\t\t\"indexSelect\": \"3\",\r\n\t\t\"imageSelect\": \"1\",\r\n\"imageUrlSmall2\" : \"cache%2Fcatalog%2Fuser_upload%2Fcustomer_panorama%2F1540972354_2018-10-3115%3A52%3A34%3A0121-400x200.png\"\r\n\t}],\r\n\t\"panoramaDetaile\": \"DVD%E5%91%B5%E5%91%B5%F0%9F%98%84%EF%BC%9F%E4%BD%A0%E6%98%AF%E4%B8%AA\",\r\n\t\"panoramaNoun\": \"1%E5%AE%A41%E5%8E%851%E5%8D%AB\"\r\n}";

    // Use this for initialization
    void Awake()
    {
        // Each name and handler pair here is removed again in OnDestroy, so keep both lists in
        // step.
        ReceiveMessage("StartComplete", TestJumpSceneCallBack);
        ReceiveMessage("StoreRequestPamora", TestRequestPanoraCallBack);
        ReceiveMessage("RequestDetailInfo", TestRequestGoodsInfoCallBack);
    }

    void OnDestroy()
    {
        RemoveMessage("StartComplete", TestJumpSceneCallBack);
        RemoveMessage("StoreRequestPamora", TestRequestPanoraCallBack);
        RemoveMessage("RequestDetailInfo", TestRequestGoodsInfoCallBack);
    }

    /// <summary>
    /// Runs for StartComplete and is also called directly with a null kv, which it never reads.
    /// </summary>
    void TestJumpSceneCallBack(KeyValuesUpdate kv)
    {
        switch (Scene)
        {
            case TestScene.None:
                break;
            case TestScene.PanoramaView:
                TestPanoramaViewScene();
                break;
            case TestScene.ProductView:
                TestProductViewScene();
                break;
        }
    }

    public void TestJumpProductStore()
    {
        // Dispatches on the current Scene, so it shows a product only while Scene is ProductView.
        if (AppManager.Ins.IsCanRuning)
            TestJumpSceneCallBack(null);
    }

    public void TestJumpPanoraStore()
    {
        if (AppManager.Ins.IsCanRuning)
        {
            // Overwrites Scene and TestType, so later StartComplete messages also open the store
            // panorama.
            Scene = TestScene.PanoramaView;
            TestType = PanorDataType.Store;
            TestPanoramaViewScene();
        }
    }


    void TestPanoramaViewScene()
    {
        // The enum name doubles as the scene name, here "PanoramaView".
        var sceneName = Scene.ToString();
        Debug.Log("测试场景: " + sceneName);
        AppManager.Ins.RequestSceneNameCallBack(sceneName);
        switch (TestType)
        {
            case PanorDataType.Path:
                TestPanoramaPath();
                break;
            case PanorDataType.Group:
                TestPanoramaGroup();
                break;
            case PanorDataType.Street:
                TestPanoramaStreet();
                break;
            case PanorDataType.Store:
                TestPanoramaStore();
                break;
            default:
                break;
        }
    }

    public void TestProductViewScene()
    {
        var sceneName = Scene.ToString();
        Debug.Log("测试场景: " + sceneName);
        AppManager.Ins.RequestSceneNameCallBack(sceneName);
        // The key format is store id, an underscore, then product id.
        var dataString = StoreId + "_" + productId;
        AppManager.Ins.ShowProductFunc(dataString);
    }


    void TestRequestPanoraCallBack(KeyValuesUpdate kv)
    {
        Debug.Log("测试请求全景信息回应");
        // Uses the same file and "4" prefix as TestPanoramaStore, here in answer to the
        // StoreRequestPamora message.
        var localPath = Util.AppContentPath() + "PanorStore.json";
        GameMgr.GetLocalData(localPath, delegate (string jsondata)
        {
            Debug.Log("加载本地数据");
            var data = "4" + jsondata;
            AppManager.Ins.ShowPanoramaFunc(data);
        });
    }

    void TestRequestGoodsInfoCallBack(KeyValuesUpdate kv)
    {
        // The detail JSON is passed to AppManager unchanged, with no prefix.
        var localPath = Util.AppContentPath() + "GoodsDetail.json";
        GameMgr.GetLocalData(localPath, delegate (string jsondata)
        {
            AppManager.Ins.RequestProductDetailInfoCallBack(jsondata);
        });
    }

    void TestPanoramaPath()
    {
        // The prefix digits equal the numeric PanorDataType values: 1 Path, 2 Group, 3 Street, 4
        // Store. Here the payload after the prefix is a local image path.
        var data = "1" + Util.AppContentPath() + "panoramatest.jpg";
        AppManager.Ins.ShowPanoramaFunc(data);
    }


    void TestPanoramaGroup()
    {
        var data = "2" + groupInfo;
        AppManager.Ins.ShowPanoramaFunc(data);
    }

    void TestPanoramaStreet()
    {
        var localPath = Util.AppContentPath() + "PanoStreet.json";
        GameMgr.GetLocalData(localPath, delegate (string jsondata)
        {
            // The street id goes between the prefix and an underscore: street 0 gives "30_"
            // followed by the JSON, and a multi-digit id runs straight on after the 3.
            var data = "3" + StartStreetId + "_" + jsondata;
            AppManager.Ins.ShowPanoramaFunc(data);
        });
    }

    public void TestPanoramaStore()
    {
        var localPath = Util.AppContentPath() + "PanorStore.json";
        GameMgr.GetLocalData(localPath, delegate (string jsondata)
        {
            // Store data is the file's JSON after the "4" prefix.
            var data = "4" + jsondata;
            AppManager.Ins.ShowPanoramaFunc(data);
        });
    }
}
