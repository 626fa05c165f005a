/*
 * Loads and shows one product model when the scene reports it has loaded. The message string holds
 * an asset bundle name and a product asset name separated by an underscore. The controller opens
 * the product panel, registers a back step and checks the network. It then loads the bundle
 * manifest, downloads the model, places it under ProductRoot and gives it a ProductObjectCtrl.
 * Reload repeats the load with the saved string, and back hides the panel and loads the exit
 * scene.
 */
using UnityEngine;

public class ProductViewConst
{
    /// <summary>
    /// 显示商品面板
    /// </summary>
    public const string ShowProductPanel = "ShowProductPanel";
}


public class ProductViewCtrl : Base
{

    private ShowProductPanel productPanel;
    private string productInfo;
    private GameObject productRoot;
    private GameObject productObj;
    //模型根节点位置
    private void Awake()
    {
        // Reuses a ProductRoot already in the scene or creates one, so the model always has a
        // parent for its pitch rotation and vertical offset.
        productRoot = GameObject.Find("ProductRoot");
        if (productRoot == null)
        {
            productRoot = new GameObject("ProductRoot");
        }

        ReceiveMessage("LoadedScene", LoadedSceneCallBack);
    }


    private void OnDestroy()
    {
        RemoveMessage("LoadedScene", LoadedSceneCallBack);
        Close();
    }

    /// <summary>
    /// 加载场景完毕，请求商品,不在AppManager中开启的协程
    /// </summary>
    private void LoadedSceneCallBack(KeyValuesUpdate kv)
    {
        Debug.Log("接受信息: " + kv.Values);
        if (kv == null)
        {
            return;
        }
        string info = kv.Values.ToString();
        // The text "false" marks a failed request and sends an error back to the native side.
        if (info == null || "false".Equals(info))
        {
            AppManager.Ins.ErrorBackToNative("获取信息失败!", NativeResponseCode.INVALID_PARAM);
            return;
        }
        AppManager.Ins.IsCanRuning = true;

        productPanel = (ShowProductPanel)PanelMgr.OpenPanel(ProductViewConst.ShowProductPanel);
        productPanel.ReLoadBtnFunc += ReLoadBtnCallBack;

        // Puts the back action on the undo stack, so a back press leaves the product view.
        Singleton<StupUndoManager>.Instance.AddStackStup(ProductPanelBackOnClick);

        // Kept so ReLoadBtnCallBack can retry with the same string.
        productInfo = info;
        //进行商品加载
        LoadProduct(info);

    }

    private void ReLoadBtnCallBack()
    {
        Debug.Log("重新加载!");
        productPanel.OpenReLoadPanel(false);
        LoadProduct(productInfo);
    }

    //product返回上级面板
    private void ProductPanelBackOnClick()
    {
        Debug.Log("点击返回");
        PanelMgr.HideOrReturnPanel(ProductViewConst.ShowProductPanel);
        productPanel.ReLoadBtnFunc -= ReLoadBtnCallBack;
     
        productPanel.OpenReLoadPanel(false);

        ////返回街景前,将界面切换到灰色,防止突变感
        PanelMaskManager.Instance.OpenGreyMaskPanel();
        AppManager.Ins.AsynLoadScene("ExitScenes");
    }

    /// <summary>
    /// 加载资源: AssetsBundle名  AssetsBundle名M
    /// </summary>
    private void LoadProduct(string info)
    {
        PanelMgr.OpenPanel("LoadWaitpanel");
        // With no network, the wait panel is swapped for the reload panel and nothing loads until
        // the user retries.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //展示断网面板
            PanelMgr.HideOrReturnPanel("LoadWaitpanel");
            productPanel.OpenReLoadPanel(true);
            return;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            AppManager.Ins.ShowToast("当前是移动网络,注意流量使用!", 1);
        }

        Debug.Log("创建商品: " + info);
        // For "Shoes_Item01" the bundle is "ShoesAssetsBundle" and the asset is "item01". A first
        // part that already contains AssetsBundle is kept as it is.
        string[] infos = info.Split('_');
        string AssetBundleName = infos[0];
        if (!AssetBundleName.Contains("AssetsBundle"))
        {
            AssetBundleName = AssetBundleName + "AssetsBundle";
        }
        // The manifest is looked up under the bundle's own name.
        string ManiFestName = AssetBundleName;
        ResMgr.LoadManiFest(AssetBundleName, ManiFestName, (bool success) => {

            if (!success)
            {
                AppManager.Ins.ErrorBackToNative("资源加载失败!", 1);
                return;
            }

            LoadBuilding(infos[1]);
        });

    }

    private void LoadBuilding(string productid)
    {
        // The lower-cased product id is used both as the bundle name and as the asset name.
        ResMgr.DownLoadAsset<Object>(productid.ToLower(), productid.ToLower(), (Object[] objs) =>
        {
            if (objs == null || objs.Length <= 0)
            {

                AppManager.Ins.ErrorBackToNative("资源下载超时!", 1);
                return;
            }
            PanelMgr.HideOrReturnPanel("LoadWaitpanel");
            Debug.Log("----------" + objs[0].name);
            if (objs[0] == null)
            {
                return;
            }

            //加载出来商品,默认商品自带MeshCollider
            productObj = Instantiate(objs[0] as GameObject);
            productObj.transform.SetParent(productRoot.transform);
            //如果商品有偏差,将Root节点偏移,防止按照自身的中心点旋转,中心点恢复成0
            if (productObj.transform.localPosition.y != 0)
            {
                //设置节点的偏值
                float productPositionY = productObj.transform.localPosition.y;
                // Example: a prefab at local y 0.3 moves the root to y 0.3 and the model to 0, so
                // the model keeps its height but turns about the root.
                productRoot.transform.localPosition = new Vector3(0, productPositionY, 0);
            }
            productObj.transform.localPosition = Vector3.zero;
            productObj.transform.localRotation = Quaternion.identity;
            productObj.transform.localScale = Vector3.one;

            PanelMgr.HideOrReturnPanel("LoadWaitpanel");

            // The viewer is added only when the prefab lacks one, and its Awake then reads the
            // pose set just above.
            ProductObjectCtrl objCtrl = productObj.GetComponent<ProductObjectCtrl>();
            if (objCtrl == null)
            {
                productObj.AddComponent<ProductObjectCtrl>();
            }
        });
    }

    /// <summary>
    /// 关闭
    /// </summary>
    private void Close()
    {

        if (productObj != null)
        {
            // Runs from OnDestroy; the model is a child of the root, so destroying the root
            // removes it as well.
            Destroy(productObj);
        }

        if(productRoot!=null)
        {

            Destroy(productRoot);
        }

    }
}
