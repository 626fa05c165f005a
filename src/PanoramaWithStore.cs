/*
 * Shows a store panorama from a JSON payload. The first panorama loads at once. On each successful
 * load, arrow points are placed for the current panorama and product points for its products.
 * Clicking an arrow switches the image and updates currPanora_data, so the next load places that
 * panorama's points. Clicking a product asks for its details through MessageCenter, and the reply,
 * routed by the manager, opens a pooled detail panel. Which panel is used depends on where the
 * point sits on screen.
 */
using UnityEngine;

public class PanoramaWithStore : ShowPanoramaBase
{
    /// <summary>
    /// store_data holds the whole parsed store; currPanora_data is the panorama whose points the
    /// next load will place.
    /// </summary>
    private Store_Panorama_Data store_data;
    private Panorama_Data currPanora_data; 
    /// <summary>
    /// Product ID of the last clicked point, used to find its screen point when details arrive.
    /// </summary>
    private string currBtn;
    /// <summary>
    /// m_pointDir is the direction the current detail panel was made for, and panelData is its
    /// asset, whose Name is also the pool name.
    /// </summary>
    private PointDirection m_pointDir;
    private AssetData panelData;

   public GameObject productShowInfoPanel;

    /// <summary>
    /// 展示
    /// </summary>
    /// <param name="panordata"></param>
    public override void ShowPanorama(object panordata)
    {
        base.ShowPanorama(panordata);
        DataType = PanorDataType.Store;
        panoraMgr.IsShowStoreBtn = true;
        // The wait panel opened here is closed by the manager's image callback.
        ManagerFacade.PanelMgr.OpenPanel("LoadWaitpanel");
        try
        {
            store_data = JsonUtility.FromJson<Store_Panorama_Data>(panordata.ToString());
        }
        catch (System.Exception e) {
            Debug.Log(e);
            store_data = null;
        }
        // A parse failure, a null or missing panorama list, or an empty list sends the app back to
        // native.
        if (store_data == null || store_data.panorama == null || store_data.panorama.Length == 0) {
            Debug.Log("数据请求失败===");
            AppManager.Ins.ErrorBackToNative("网络异常全景图信息",2);
            return;
        }
        panoraMgr.ShowPanorama(store_data.panorama[0].store_panorama_image);
        currPanora_data = store_data.panorama[0];
    }

    public override void OnPanorLoadDownCallBack(bool result)
    {
        if (result == false) {
            return;
        }
        // Old buttons are cleared before new ones are added, so points from the previous image do
        // not stay.
        viewPanelCtrl.ShowInStoreBtn(panoraMgr.IsShowStoreBtn);
        Singleton<PanorBtnManager>.Instance.ClearPanoramaButtons();
        PanorCameraControl.Instance.InitialCamera();
        ShowArrowPointInfo(store_data.panoarrow);
        ShowProductsInfo(currPanora_data.product_panorama);
    }
    /// <summary>
    /// 进入选中状态
    /// </summary>
    public override void Enter()
    {
        panoraMgr.InitPanoraCamera();
        panoraMgr.UsedGyroOnPlay = false;
        viewPanelCtrl.ShowGyroBtn(true,"开启");
        // Passes -89 and 88 as the camera's vertical limits.
        panoraMgr.PanorCamera.LimitCameraVerAngle(-89, 88);
    }
    /// <summary>
    /// 获取当前店铺ID
    /// </summary>
    /// <returns></returns>
    public string GetCurrStoreId() {
        // Returns the store ID of the first panorama, or null if nothing was parsed or the list is
        // empty.
        if (store_data != null && store_data.panorama.Length > 0) {
            return store_data.panorama[0].store_id;
        }
        return null;
    }
    /// <summary>
    /// 设置箭头点
    /// </summary>
    /// <param name="arrow_data"></param>
    private void ShowArrowPointInfo(Panoarrow_Data[] arrow_data)
    {
        Debug.Log("箭头按钮个数: "+arrow_data.Length);
        if (arrow_data.Length > 0)
        {
            for (int i = 0; i < arrow_data.Length; i++)
            {
                PanoramaPoint point = new PanoramaPoint();
                // Only arrows that start in the current panorama of the current store are placed.
                if (arrow_data[i].store_id == currPanora_data.store_id && arrow_data[i].panorama_id_s == currPanora_data.panorama_id)
                {
                    // The name joins the arrow ID and the target panorama ID, so arrow "7"
                    // pointing to panorama "12" becomes "7_12".
                    point.m_pointName = arrow_data[i].panoarrow_id + "_" + arrow_data[i].panorama_id_t;
                    point.m_pointPos = Singleton<PanorBtnManager>.Instance.ParsePointPosition(arrow_data[i].x_position, arrow_data[i].y_position, arrow_data[i].z_position);
                    point.m_poolName = "PanoramaArrowPoint";
                    AssetData asset = ManagerFacade.GameMgr.GetAssetData("PanoramaArrowPoint");
                    point.m_pointPath = asset.Path;
                    point.func = ArrowBtnOnClick;
                    // The target panorama is found by ID and becomes the click data. With no
                    // match, no data is set.
                    for (int j = 0; j < store_data.panorama.Length; j++)
                    {
                        if (arrow_data[i].panorama_id_t == store_data.panorama[j].panorama_id)
                        {
                            point.data = store_data.panorama[j];
                            break;
                        }
                    }
                    Singleton<PanorBtnManager>.Instance.AddButton(point);
                }
            }
        }
    }
    /// <summary>
    /// 点击箭头
    /// </summary>
    /// <param name="data"></param>
    private void ArrowBtnOnClick(object data) {
        Panorama_Data pano_Data = (Panorama_Data)data;
        Debug.Log("切换全景图的id====="+pano_Data.sort_order);
        panoraMgr.SwitchPanelCtrl.SwitchPanorama(pano_Data.name, pano_Data.store_panorama_image);
        // Updated so that the next successful load places this panorama's arrows and products.
        currPanora_data = pano_Data;
    }
    /// <summary>
    /// 设置商品点
    /// </summary>
    /// <param name="product_panorama"></param>
    private void ShowProductsInfo(Product_Point_Data[] product_panorama) {
        Debug.Log("Item执行完成===");
        if (product_panorama.Length > 0)
        {
            for (int i = 0; i < product_panorama.Length; i++)
            {
                Debug.Log("创建商品点信息=="+ product_panorama[i].product_id);
                PanoramaPoint point = new PanoramaPoint();
                // Named by product ID, so GetScreenPoint(currBtn) can find this point when the
                // detail reply arrives.
                point.m_pointName = product_panorama[i].product_id;
                point.m_pointPos = Singleton<PanorBtnManager>.Instance.ParsePointPosition(product_panorama[i].x_position, product_panorama[i].y_position, product_panorama[i].z_position);
                point.m_poolName = "PanoramaProductPoint";
                AssetData asset = ManagerFacade.GameMgr.GetAssetData("PanoramaProductPoint");
                point.m_pointPath = asset.Path;
                point.func = ProductBtnOnClick;
                point.data = product_panorama[i];
                Debug.Log("商品点预设体路径===="+asset.Path);
                Singleton<PanorBtnManager>.Instance.AddButton(point);
            }
        }
    }
    /// <summary>
    /// 点击商品点
    /// </summary>
    /// <param name="data"></param>
    private void ProductBtnOnClick(object data) {
        Product_Point_Data product_data = (Product_Point_Data)data;
        Debug.Log("点击商品点==== "+ product_data.product_id);
        currBtn = product_data.product_id;
        // Auto rotation stops while details load. Every failure path in ProductDetailInfoCallBack
        // turns it back on.
        panoraMgr.IsAutoRotate = false;
        //隐藏上一个页面
        if (productShowInfoPanel != null) {
            Debug.Log("隐藏详情面板");
            // The previous panel goes back to its pool under panelData's name, so a new one is
            // fetched when the reply comes.
            ManagerFacade.PoolMgr.Release(panelData.Name, productShowInfoPanel);
            productShowInfoPanel = null;
        }
        Singleton<PanorBtnManager>.Instance.ShowStorePoint();
        //获取商店详情信息
        MessageCenter.SendMessage("RequestDetailInfo", new KeyValuesUpdate(null, product_data.product_id, null));
    }

    /// <summary>
    /// 商品详情返回
    /// </summary>
    /// <param name="result"></param>
    public void ProductDetailInfoCallBack(string result) {
        Product_Detail_Data detailData = ShowPanoramaBase.ParseJsonDate<Product_Detail_Data>(result);
        if (detailData == null || detailData.product_id == null)
        {
            AppManager.Ins.ShowToast("请求信息失败!",1);
            panoraMgr.IsAutoRotate = true;
            return;
        }
        GameObject point = Singleton<PanorBtnManager>.Instance.GetScreenPoint(currBtn);
        if (point == null) {
            Debug.Log("获取商品点实体失败!");
            panoraMgr.IsAutoRotate = true;
            return;
        }
        ProductPointCtrl pointCtrl= point.GetComponent<ProductPointCtrl>();
        // The panel is chosen from where the point sits on screen, then made a child of the point
        // so it moves with it.
        ShowProductDetailInfoPanel(detailData, pointCtrl.GetPointDirectionInScreen());
        // productShowInfoPanel is null when the direction is None and no panel was chosen before.
        if (productShowInfoPanel == null)
        {
            panoraMgr.IsAutoRotate = true;
            return;
        }
        productShowInfoPanel.transform.SetParent(point.transform);
        productShowInfoPanel.GetComponent<ProductShowInfoPanelCtrl>().InitDetailInfoPanel(detailData,m_pointDir);
        // After the panel opens, the clicked point is passed to HideStorePoint.
        Singleton<PanorBtnManager>.Instance.HideStorePoint(point);
    }
    /// <summary>
    /// 显示商品详情
    /// </summary>
    /// <param name="detail_data"></param>
    /// <param name="pointDir"></param>
    private void ShowProductDetailInfoPanel(Product_Detail_Data detail_data, PointDirection pointDir) {
        //对比方位，现实不同方位的详情界面 或则当前界面为空的时候需要重新创建面板
        if ( m_pointDir != pointDir || productShowInfoPanel == null)
        {
            // Each direction uses the panel named for the opposite corner, so the panel extends
            // away from the point; for example, LeftUp uses ProductShowRightDownPanel. None leaves
            // panelData as it was, so an asset chosen earlier is still fetched below.
            switch (pointDir)
            {
                case PointDirection.None:
                    productShowInfoPanel = null;
                    m_pointDir = PointDirection.None;
                    break;
                case PointDirection.LeftUp:
                    panelData= ManagerFacade.GameMgr.GetAssetData("ProductShowRightDownPanel");
                    m_pointDir = PointDirection.LeftUp;
                    break;
                case PointDirection.LeftDown:
                    panelData = ManagerFacade.GameMgr.GetAssetData("ProductShowRightUpPanel");
                    m_pointDir = PointDirection.LeftDown;
                    break;
                case PointDirection.RightUp:
                    panelData = ManagerFacade.GameMgr.GetAssetData("ProductShowLeftDownPanel");
                    m_pointDir = PointDirection.RightUp;
                    break;
                case PointDirection.RightDown:
                    panelData = ManagerFacade.GameMgr.GetAssetData("ProductShowLeftUpPanel");
                    m_pointDir = PointDirection.RightDown;
                    break;
                default:
                    break;
            }
            if (panelData != null)
            {
                // A pool is created, with size 0, the first time each panel asset is used. After
                // that, panels come only from the pool.
                if (ManagerFacade.PoolMgr.GetPool(panelData.Name) == null)
                {
                    GameObject obj = ManagerFacade.ResMgr.LoadPrefab(panelData.Path);
                    ManagerFacade.PoolMgr.CreatePool(panelData.Name, 0, obj);
                    obj = null;
                }
                Debug.Log("获取详情面板===");
                productShowInfoPanel = ManagerFacade.PoolMgr.GetObj(panelData.Name, true);
            }
        }
    }
}
