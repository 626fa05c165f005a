/*
 * Drives the panorama view. A data string from the LoadedScene message is parsed into a PanorNode
 * and turned into a ShowPanoramaBase state chosen by its type. States such as the path and store
 * ones then call back into this manager to load an image. When the image arrives,
 * LoadPanoramaPictureCallBack puts it on the sphere, runs the state transition hooks if the data
 * type changed, and plays the camera descent. currPanorama and oldPanorama act as a two-slot
 * history: EnterPanoramaState pushes onto it, EnterStateFail rolls back, and OnChangeState
 * consumes it. CreatPanora must run before any image loads, because the callback uses m_Panorama
 * and PanorCamera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

/// <summary>
/// 全景管理器
/// </summary>
public class PanoramaManager : Manager
{
    /// <summary>
    /// Set in Awake, so it stays null until this component has awoken, and the last instance to
    /// wake wins.
    /// </summary>
    public static PanoramaManager Instance;
    /// <summary>
    /// 相机控件
    /// </summary>
    public PanorCameraControl PanorCamera { set; get; }
    /// <summary>
    /// 全景背景
    /// </summary>
    public PanoramaBase m_Panorama { get; set; }
    /// <summary>
    /// 全景图详情面板控件
    /// </summary>
    public PanoramaSwitchPanelCtrl SwitchPanelCtrl { set; get; }
    /// <summary>
    /// 是否使用摄像机动画
    /// </summary>
    public bool IsUsedCameraAnime { set; get; }
    /// <summary>
    /// 是否开启陀螺仪(状态)
    /// </summary>
    public bool UsedGyroOnPlay { set; get; }
    /// <summary>
    /// 是否点击的面板上的按钮
    /// </summary>
    public bool IsClickPoint { set; get; }
    /// <summary>
    /// 是否切换全景图
    /// </summary>
    public bool m_IsSwitchItem { set; get; }
    /// <summary>
    /// 是否旋转
    /// </summary>
    public bool IsAutoRotate { set; get; }
    /// <summary>
    /// 是否展示进入店铺按钮
    /// </summary>
    public bool IsShowStoreBtn { set; get; }
    /// <summary>
    /// 全景类型
    /// </summary>
    public PanorDataType CurrType { set; get; }

    /// <summary>
    /// State now being shown or loaded; oldPanorama holds the one it replaced until OnChangeState
    /// runs or EnterStateFail restores it.
    /// </summary>
    public ShowPanoramaBase currPanorama;
    public ShowPanoramaBase oldPanorama;
    /// <summary>
    /// 请求的数据
    /// </summary>
    public object PanoraData { set; get; }

    /// <summary>
    /// One node shared by every ParsePanoramaData call, so each parse overwrites the previous
    /// result.
    /// </summary>
    public PanorNode panorNode;

    [HideInInspector]
    public Vector3 cameraAngle = Vector3.zero;

    private void Awake()
    {
        // Defaults here mean gyro is off and auto rotation is on until CreatPanora or a state's
        // Enter changes them.
        Instance = this;
        UsedGyroOnPlay = false;
        IsAutoRotate = true;
        IsShowStoreBtn = false;
        panorNode = new PanorNode();

        //获取请求的信息
        ReceiveMessage("LoadedScene", RequestStorePanoraCallBack);
        // Each of these four subscriptions is removed in OnDestroy with the same handler, so both
        // lists must stay in step.
        ReceiveMessage("RequestDetailInfo", RequestDetailInfoOnClick);
        ReceiveMessage("ProductDetailInfoCallBack", RequestProductDetailInfoCallBack);
        ReceiveMessage("RotateDownUp", RotateDownUpOnClick);
    }

    /// <summary>
    /// Clears the current state and the sphere before unsubscribing. oldPanorama is not cleared
    /// here.
    /// </summary>
    private void OnDestroy()
    {
        if (currPanorama != null)
        {
            currPanorama.Clear();
            currPanorama = null;
        }
        if (m_Panorama != null)
        {
            m_Panorama.Clear();
            m_Panorama = null;
        }
        panorNode = null;
        RemoveMessage("LoadedScene", RequestStorePanoraCallBack);
        RemoveMessage("ProductDetailInfoCallBack", RequestProductDetailInfoCallBack);
        RemoveMessage("RequestDetailInfo", RequestDetailInfoOnClick);
        RemoveMessage("RotateDownUp", RotateDownUpOnClick);
    }

    /// <summary>
    /// 初始化相机
    /// </summary>
    public void InitPanoraCamera()
    {
        UsedGyroOnPlay = false;
        IsAutoRotate = true;
        IsUsedCameraAnime = true;
        // Resets the camera's parent rotation, so any orientation left by a previous panorama is
        // dropped.
        PanorCamera.transform.parent.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// 创建全景场景
    /// </summary>
    /// <param name="CamAnime"></param>
    /// <param name="UsedGyro"></param>
    public void CreatPanora(bool CamAnime = true, bool UsedGyro = false)
    {
        // A second call does nothing while a sphere exists, so its CamAnime and UsedGyro arguments
        // are ignored until ClearPanorama has run.
        if (m_Panorama != null) { return; }
        m_Panorama = new PanoramaSphere();
        m_Panorama.Creat();
        // Buttons added through PanorBtnManager attach to these roots, so this must happen before
        // any state adds points.
        PanorBtnManager.WorldButtonRoot = m_Panorama.Panorama.transform;
        PanorBtnManager.ScreenButtonRoot = m_Panorama.RootScreenPoint;
        if (PanorCamera == null)
        {
           // The camera prefab is loaded only once; later calls reuse PanorCamera until
           // ClearPanorama sets it to null.
           GameObject obj = ManagerFacade.ResMgr.LoadPrefab(ManagerFacade.GameMgr.GetAssetData("PanorCameraParent").Path);
            PanorCamera = obj.GetComponentInChildren<PanorCameraControl>();
        }
        //创建面板上的面板控件
        PanelBase panel = PanelMgr.OpenPanel("PanoramaSwitchPanel");
        SwitchPanelCtrl = panel.GetComponent<PanoramaSwitchPanelCtrl>();
        // The switch panel is opened on every successful call, and only after the camera exists,
        // because it is bound to that camera.
        SwitchPanelCtrl.Binding(PanorCamera);
        IsUsedCameraAnime = CamAnime;
        UsedGyroOnPlay = UsedGyro;
    }

    /// <summary>
    /// 打开缩略图按钮上的面板
    /// </summary>
    public void OpenThumbnailPanel()
    {
        SwitchPanelCtrl.OpenThumbSwitch();
    }

    /// <summary>
    /// 隐藏缩略图和箭头点 
    /// </summary>
    public void HideThumbSwitch()
    {
        SwitchPanelCtrl.CloseThumbSwitch();
    }

    /// <summary>
    /// 清理缩略图按钮
    /// </summary>
    public void ClearSwitchItems()
    {
        // Items are first dropped from the control's list, then their objects go back to the
        // ImageItem pool.
        SwitchPanelCtrl.ClearItemListUnDestroy();
        Transform parent = SwitchPanelCtrl.thumbItemRoot;
        // Children are visited from last to first, so the index stays valid if a release detaches
        // the child.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            ObjectPoolMgr.Release("ImageItem", parent.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// 清理全景场景
    /// </summary>
    public void ClearPanorama()
    {
        // m_Panorama and PanorCamera are set to null, the camera not destroyed, so the next
        // CreatPanora builds a new sphere and loads a new camera prefab.
        PanelMgr.HideOrReturnPanel("PanoramaSwitchPanel");
        if (m_Panorama != null)
        {
            m_Panorama.Clear();
            m_Panorama = null;
        }
        if (PanorCamera != null && PanorCamera.gameObject != null)
        {
            PanorCamera.CloseGyroMode();
            PanorCamera = null;
        }
        if (SwitchPanelCtrl != null)
        {
            SwitchPanelCtrl.ClearSwitchPanel();
        }
        Singleton<PanorBtnManager>.Instance.Clear();
    }

    /// <summary>
    /// 进入全景状态
    /// </summary>
    /// <param name="node"></param>
    public void EnterPanoramaState(PanorNode node) {
        // The previous state is kept so a failed image load can restore it. If there was none,
        // oldPanorama keeps whatever it already held.
        if (currPanorama != null) {
            oldPanorama = currPanorama;
        }
        currPanorama = GetPanoramaType(node.type);
        currPanorama.ShowPanorama(node.data);
    }

    /// <summary>
    /// 设置当前的状态
    /// </summary>
    /// <param name="panorState"></param>
    public void SetCurrState(ShowPanoramaBase panorState) {
        // Replaces the state directly, with no transition hooks, and drops the rollback target.
        oldPanorama = null;
        currPanorama = panorState;
    }

    /// <summary>
    /// 切换状态失败
    /// </summary>
    public void EnterStateFail() {
        // Without a stored previous state, a failed load leaves currPanorama as the state that
        // failed.
        if (oldPanorama != null) {
            currPanorama = oldPanorama;
            oldPanorama = null;
        }
    }

    /// <summary>
    /// 获取相应的全景状态
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public ShowPanoramaBase GetPanoramaType(int type)
    {
        // Any type value not listed below yields null.
        ShowPanoramaBase panorBase = null;
        if (type == (int)PanorDataType.Path)
        {
            panorBase = new PanoramaWithPath();
        }
        else if (type == (int)PanorDataType.Group)
        {
            panorBase = new PanoramaWithGroup();
        }
        else if (type == (int)PanorDataType.Street)
        {
            panorBase = new PanoramaWithStreet();
        }
        else if (type == (int)PanorDataType.Store)
        {
            panorBase = new PanoramaWithStore();
        }
        return panorBase;
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public PanorNode ParsePanoramaData(string data)
    {
        int panorType = 0;
        try
        {
            // Only the first character is read as the type, so one digit is the most it can carry.
            // An empty or null string, or a non-digit first character, throws and ends in null.
            // For example, "2abc" gives type 2 and data "abc".
            panorType = int.Parse(data[0].ToString());
        }
        catch (System.Exception e)
        {
            Debug.Log("没有获取到类型====" + e);
            return null;
        }
        string panorData = data.Substring(1);
        panorNode.type = panorType;
        panorNode.data = panorData;
        return panorNode;
    }

    /// <summary>
    /// 切换状态
    /// </summary>
    public void OnChangeState()
    {
        // The hooks are interleaved: old PrepareExit, new PrepareEnter, old Exit, new Enter, old
        // DoneExit, new DoneEnter. Each old step runs only when a previous state exists.
        if (oldPanorama != null)
        {
            oldPanorama.PrepareExit();
        }
        currPanorama.PrepareEnter();
        if (oldPanorama != null)
        {
            oldPanorama.Exit();
        }
        currPanorama.Enter();
        if (oldPanorama != null)
        {
            oldPanorama.DoneExit();
        }
        currPanorama.DoneEnter();
        // Once the hooks have run, no rollback target remains.
        oldPanorama = null;
    }

    /// <summary>
    /// 加载全景图片
    /// </summary>
    /// <param name="panorUrl"></param>
    public void ShowPanorama(string panorUrl)
    {
        // The cache name is the active scene name, a slash, and the md5 of SubPictureName's result
        // for the URL, so the same URL in another scene gets its own name.
        string imageName = SceneManager.GetActiveScene().name + "/" + Util.md5(GameMgr.SubPictureName(panorUrl));
        GameMgr.ThreadLoadPicture(panorUrl, imageName, LoadPanoramaPictureCallBack);
    }
    /// <summary>
    /// 加载本地全景图
    /// </summary>
    /// <param name="localPath"></param>
    public void ShowLocalPanorama(string localPath) {
        NetMgr.ThreadLoadLocalPicture(localPath, LoadPanoramaPictureCallBack);
    }

    /// <summary>
    /// 回掉函数
    /// </summary>
    /// <param name="request"></param>
    /// <param name="pic"></param>
    void LoadPanoramaPictureCallBack(string request, Texture2D pic) { 
        Debug.Log("全景图片下载完成=="+request);
        // Either of the two request strings, or a null texture, counts as a failure.
        if (request == "request_error" || request == "requet_over_time" || pic == null)
        {
            //请求图片失败
            PanelMgr.HideOrReturnPanel("LoadWaitpanel");
            // The failure path rolls back the state before telling it the load failed. Listeners
            // of PanoraLoadComplete then receive false.
            AppManager.Ins.ErrorBackToNative();
            EnterStateFail();
            currPanorama.OnPanorLoadDownCallBack(false);
            MessageCenter.SendMessage("PanoraLoadComplete", new KeyValuesUpdate(null, false, null));
            return;
        }
        m_Panorama.ChangePanorama(pic);
        pic = null;
        PanelMgr.HideOrReturnPanel("LoadWaitpanel");
        // Transition hooks run only when the data type differs from the last shown one. A new
        // image of the same type skips them, and oldPanorama is then not cleared here.
        if (CurrType != currPanorama.DataType)
        {
            OnChangeState();
            CurrType = currPanorama.DataType;
        }
        currPanorama.OnPanorLoadDownCallBack(true);
        AppManager.IsBackNative = false;
        MessageCenter.SendMessage("PanoraLoadComplete", new KeyValuesUpdate(null, true, null));
        AppManager.Ins.IsCanRuning = true;
        // Gyro mode turns on only after the descent animation ends. UsedGyroOnPlay is reset first,
        // so this happens once per request.
        PanorCamera.PlayCameraGoDownAnime(() =>
        {
            if (UsedGyroOnPlay)
            {
                UsedGyroOnPlay = false;
                Debug.Log("打开陀螺仪====");
                PanorCamera.OpenGyroMode(() =>
                {
                    Debug.Log("open gyro call back!");
                });
            }
            Singleton<PanorBtnManager>.Instance.ShowStorePoint();
        });
        Util.ClearMemory();
    }

    /// <summary>
    /// 请求数据
    /// </summary>
    /// <param name="kv"></param>
    private void RequestStorePanoraCallBack(KeyValuesUpdate kv)
    {
        // A null or "false" payload shows a toast and stops. A payload that cannot be parsed sends
        // the app back to native.
        if (kv == null) { return;}
        Debug.Log("接受信息: " + kv.Values);
        string str = kv.Values == null ? null : kv.Values.ToString();
        if (str == null || "false".Equals(str)) {
            AppManager.Ins.ShowToast("获取信息失败!",2);
            return;
        }
        PanorNode data = ParsePanoramaData(str);
        if (data == null) {
            AppManager.Ins.ErrorBackToNative("Prase node error!", 1);
            return;
        }
        EnterPanoramaState(data);
    }

    /// <summary>
    /// 请求商品详细信息
    /// </summary>
    /// <param name="kv"></param>
    public void RequestDetailInfoOnClick(KeyValuesUpdate kv) {
        // The value is passed on as a product ID. The answer comes back through the
        // ProductDetailInfoCallBack message.
        if (kv == null || kv.Values == null) { return;}
        string panorId = kv.Values.ToString();
        Debug.Log("请求商品ID: " + panorId);
        AppManager.Ins.StoreRequestProductDetailInfo(panorId);
    }

    /// <summary>
    /// 商品详细信息返回
    /// </summary>
    /// <param name="kv"></param>
    private void RequestProductDetailInfoCallBack(KeyValuesUpdate kv)
    {
        object panordata = kv.Values;
        Debug.Log("商品详细信息: "+panordata);
        string data = panordata == null ? null : panordata.ToString();
        if (data == null || "false".Equals(data))
        {
            AppManager.Ins.ShowToast("获取信息失败!",2);
            return;
        }
        // The detail reply is used only in store mode. The cast depends on PanoramaWithStore being
        // the state that sets DataType to Store.
        if (currPanorama.DataType == PanorDataType.Store)
        {
            PanoramaWithStore panorStore = (PanoramaWithStore)currPanorama;
            panorStore.ProductDetailInfoCallBack(data);
        }
    }

    /// <summary>
    /// 上下旋转点击按钮
    /// </summary>
    /// <param name="kv"></param>
    void RotateDownUpOnClick(KeyValuesUpdate kv) {
        // Only the store state reacts. Its detail panel is deactivated rather than released, and
        // auto rotation resumes.
        if (currPanorama == null) {
            return;
        }
        if (currPanorama.DataType == PanorDataType.Store)
        {
            PanoramaWithStore storePanorama = (PanoramaWithStore)currPanorama;
            if (storePanorama.productShowInfoPanel != null) {
                storePanorama.productShowInfoPanel.SetActive(false);
                IsAutoRotate = true;
            }
        }
    }
}


/// <summary>
/// Result of ParsePanoramaData: type is the leading digit of the message, and data is the rest of
/// the string.
/// </summary>
public class PanorNode {
    public int type;
    public object data;
}
