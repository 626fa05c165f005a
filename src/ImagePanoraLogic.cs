/*
 * Builds, tracks and clears clickable panorama hotspots, and supplies the base class, sphere
 * renderer and scene controller for the panorama view. PanorBtnManager turns a PanoramaPoint into
 * two pooled objects: a world-space marker placed under WorldButtonRoot at the point's position,
 * and a screen-space button under ScreenButtonRoot. It links the two through ProductPointView and
 * ScreenPointBase, then records the button by point name so all buttons can later be hidden, shown
 * or forgotten together. Pools are created lazily, so the first request for a pool name loads its
 * template. ShowPanoramaBase gives subclasses the PanoramaManager and view panel controller, and
 * empty state hooks to override. PanoramaSphere swaps textures on its sphere's shared material.
 * PanoramaViewGameCtrl adds the manager in Awake, opens panels in Start, and clears everything and
 * changes scene on back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Events;
using LitJson;
/// <summary>
/// 全景按钮点管理类
/// </summary>
public class PanorBtnManager : Singleton<PanorBtnManager>
{

    /// <summary>
    /// 世界坐标按钮根
    /// </summary>
    public static Transform WorldButtonRoot
    {
        // Static, so every caller shares one root; SetProductWorldPoint parents markers to it, and
        // Clear destroys it and resets it to null.
        get;
        set;
    }

    /// <summary>
    /// 屏幕坐标按钮根
    /// </summary>
    public static Transform ScreenButtonRoot
    {
        // Optional: CreatButton parents screen buttons to it only when it is set, ShowButtonsRoot
        // activates it and Clear destroys it.
        get;
        set;
    }

    /// <summary>
    /// 所有的门店点对象
    /// </summary>
    private Dictionary<string, GameObject> m_allstorepoint = new Dictionary<string, GameObject>();

    /// <summary>
    /// 添加按钮
    /// </summary>
    /// <param name="pointInfo"></param>
    public void AddButton(PanoramaPoint pointInfo)
    {
         
        // Only a button that was actually created is recorded; a null from CreatButton records
        // nothing, and a name already recorded keeps its first button.
        GameObject go = CreatButton(pointInfo); 
        if (go!=null) {
            AddScreenPoint(pointInfo.m_pointName, go);
        }
       
    }
    /// <summary>
    /// 创建按钮
    /// </summary>
    /// <param name="m_pointData"></param>
    /// <returns></returns>
   public GameObject CreatButton(PanoramaPoint m_pointData) {
        
        // The world marker is fetched first, so it is taken from its pool even when the screen
        // button below comes back null.
        Transform buttonTarget = SetProductWorldPoint(m_pointData.m_pointName, m_pointData.m_pointPos).transform;
        GameObject buttonPoint = SetProductScreenPoint(m_pointData.m_poolName, m_pointData.m_pointPath);
        if (buttonPoint == null)
        {
            return null;
        }
        if (ScreenButtonRoot!=null)
        {
            buttonPoint.transform.SetParent(ScreenButtonRoot);
        }
        // Scale follows screen width against a 720-pixel reference: a 1080-wide screen gives
        // 1080/720 = 1.5, a 720-wide screen gives 1.
        buttonPoint.transform.localScale = Vector3.one * (Screen.width * 1.0f / 720);
        // Both objects must carry these components; the marker keeps a link to its screen button,
        // and the button is initialised with the point data and the marker it follows.
        ProductPointView wbase = buttonTarget.GetComponent<ProductPointView>();
        ScreenPointBase screenBase = buttonPoint.GetComponent<ScreenPointBase>();
        wbase.m_CurrScreenPointBase = screenBase;
        screenBase.InitPoint(m_pointData, buttonTarget);
              
        return buttonPoint;
    }
    /// <summary>
    /// 世界按钮点
    /// </summary>
    /// <returns></returns>
   private GameObject SetProductWorldPoint(string name,Vector3 pos)
   {
       // The world-point pool is made on first use from a new empty GameObject carrying a
       // MeshRenderer and ProductPointView, so no prefab asset is loaded for markers.
       if (ManagerFacade.PoolMgr.GetPool(PanoramaConst.WorldPoint) == null)
       {
           GameObject temp = new GameObject();
           temp.name = "World Point";
           temp.AddComponent<MeshRenderer>();
           temp.AddComponent<ProductPointView>();
    
           ManagerFacade.PoolMgr.CreatePool(PanoramaConst.WorldPoint, 0, temp);
           temp = null;
       }
       GameObject go = ManagerFacade.PoolMgr.GetObj(PanoramaConst.WorldPoint, true);
       go.name = "world_" + name;
       // Parenting with worldPositionStays false and then setting localPosition puts the marker at
       // pos relative to WorldButtonRoot.
       go.transform.SetParent(WorldButtonRoot,false);
       go.transform.localPosition = pos;
       return go;
   }

    /// <summary>
    /// 屏幕按钮点
    /// </summary>
    /// <returns></returns>
    private GameObject SetProductScreenPoint(string poolName,string objPath)
    {
       // A pool name gets its prefab loaded from objPath only once; later calls with the same pool
       // name reuse that pool and ignore objPath.
       if (ManagerFacade.PoolMgr.GetPool(poolName) == null)
       {
           GameObject temp = ManagerFacade.ResMgr.LoadPrefab(objPath);
           ManagerFacade.PoolMgr.CreatePool(poolName, 0, temp);
           temp = null;
       }
       GameObject go = ManagerFacade.PoolMgr.GetObj(poolName, false);
      
        if (go==null)
        {
            return null;
        }
       return go;
    }
    /// <summary>
    /// 显示按钮根物体；
    /// </summary>
   public void ShowButtonsRoot()
    {
        if (ScreenButtonRoot != null)
        {
            ScreenButtonRoot.gameObject.SetActive(true);
        }
    } 
    /// <summary>
    /// 清理屏幕按钮
    /// </summary>
    public void ClearScreenButtons()
    {
        // Markers go back to the world-point pool by walking WorldButtonRoot's children; nothing
        // happens if that pool was never created.
        if (ManagerFacade.PoolMgr.GetPool(PanoramaConst.WorldPoint) != null)
        {
            for (int i = 0; i < WorldButtonRoot.childCount; i++)
            {
                ManagerFacade.PoolMgr.Release(PanoramaConst.WorldPoint, WorldButtonRoot.GetChild(i).gameObject);
            }                      
        }

    }
    /// <summary>
    /// 清理
    /// </summary>
    public void Clear() {
        // Destroying a root also destroys every marker or button still parented under it; the
        // properties are set to null so later checks see no root.
        if (WorldButtonRoot!=null)
        {
            GameObject.Destroy(WorldButtonRoot.gameObject);
            WorldButtonRoot = null;
        }
        if (ScreenButtonRoot != null)
        {
            GameObject.Destroy(ScreenButtonRoot.gameObject);
            ScreenButtonRoot = null;
        }     
    }

    #region  ========================店铺点管理==================================
    /// <summary>
    /// 记录屏幕点
    /// </summary>
    /// <param name="name"></param>
    /// <param name="point"></param>
    public void AddScreenPoint(string name, GameObject point)
    {          
       // Duplicate names are ignored, so GetScreenPoint returns the first button registered under
       // a name until ClearStorePoint runs.
       if (!this.m_allstorepoint.ContainsKey(name))
       {
           this.m_allstorepoint.Add(name, point);
       }
    }
    /// <summary>
    /// 获取点
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public GameObject GetScreenPoint(string name)
    {
        GameObject point = null;
        // TryGetValue leaves point null for an unknown name, so callers get null rather than an
        // exception.
        this.m_allstorepoint.TryGetValue(name,out point);
        return point;
    }
    /// <summary>
    /// 隐藏店铺点
    /// </summary>
    public void HideStorePoint(GameObject currpoint)
    {
        if (this.m_allstorepoint.Count > 0)
        {

            foreach (KeyValuePair<string, GameObject> pairs in this.m_allstorepoint)
            {             
                // Every recorded button except currpoint is deactivated and flagged hidden;
                // passing null hides all of them.
                if (pairs.Value.Equals(currpoint))
                    continue;             
                pairs.Value.SetActive(false);
                pairs.Value.GetComponent<ScreenPointBase>().IsPointShow = false;

            }           
        }
    }
    /// <summary>
    /// 重置放大店铺点
    /// </summary>
    public void ShowStorePoint()
    {
        // The root is activated first; the buttons only get IsPointShow set to true, and this loop
        // does not call SetActive on them.
        ShowButtonsRoot();
        if (this.m_allstorepoint.Count > 0)
        {

            foreach (KeyValuePair<string, GameObject> pairs in this.m_allstorepoint)
            {
                if (pairs.Value!=null)
                {
                    pairs.Value.GetComponent<ScreenPointBase>().IsPointShow = true;
                }
               
            }
        }
    }
    /// <summary>
    /// 清理店铺点
    /// </summary>
    public void ClearStorePoint()
    {
        if (this.m_allstorepoint.Count > 0)
        {

            // Only the name-to-button records are dropped; the button objects themselves are not
            // released or destroyed here.
            this.m_allstorepoint.Clear();
        }
    }


    /// <summary>
    /// 清理全景按钮
    /// </summary>
    public void ClearPanoramaButtons()
    {
        // Markers are returned to their pool before the name records are dropped;
        // PanoramaWithStreet calls this before placing a new street's buttons and on exit.
        this.ClearScreenButtons();
        this.ClearStorePoint();
    }

    /// <summary>
    /// 解析箭头坐标
    /// </summary>
    /// <param name="point_x"></param>
    /// <param name="point_y"></param>
    /// <param name="point_z"></param>
    /// <returns></returns>
    public Vector3 ParsePointPosition(string point_x, string point_y, string point_z)
    {
        // The data writes a dot for the decimal point whatever the device's culture; null or badly
        // formatted text throws.
        float a = float.Parse(point_x, System.Globalization.CultureInfo.InvariantCulture);
        float b = float.Parse(point_y, System.Globalization.CultureInfo.InvariantCulture);
        float c = float.Parse(point_z, System.Globalization.CultureInfo.InvariantCulture);


        return new Vector3(a, b, c);
    }
    #endregion 
}

/// <summary>
/// Base for one kind of panorama display: subclasses call base.ShowPanorama to fill panoraMgr and
/// viewPanelCtrl, then override the state hooks and OnPanorLoadDownCallBack.
/// </summary>
public class ShowPanoramaBase
{
    public PanorDataType DataType;//全景图数据类型
    protected PanoramaManager panoraMgr;
    protected PanoramaViewPanelCtrl viewPanelCtrl;
    /// <summary>
    /// 显示全景图具体方法,把数据放入子类里面自己解析
    /// </summary>
    public virtual void ShowPanorama( object panordata) {
        this.panoraMgr = AppFacade.Instance.GetManager<PanoramaManager>();
        // When the manager is missing, the method returns here and viewPanelCtrl is left
        // unassigned.
        if (this.panoraMgr == null)
        {
            Debug.Log("Panorama Manager null");
            return;
        }
        // The cast expects the panel registered under this name to be a PanoramaViewPanelCtrl; any
        // other panel type throws InvalidCastException.
        this.viewPanelCtrl = (PanoramaViewPanelCtrl)ManagerFacade.PanelMgr.GetPanel(PanoramaConst.PanoramaViewPanel);
    }

    /// <summary>
    /// 过渡动画完成回调
    /// </summary>
    /// <param name="result"></param>
    public virtual void OnPanorLoadDownCallBack(bool result) {
        
    }
    #region  =============================状态流程接口==========================================
    /// <summary>
    /// The state hooks do nothing here; a subclass overrides only those it needs, as
    /// PanoramaWithStreet does with Enter, Exit and Clear.
    /// </summary>
    public virtual void PrepareEnter() {       

    }
    public virtual void Enter() {
        
        
    }
    public virtual void DoneEnter() {
        
        
    }
    public virtual void PrepareExit() {
        
        
    }
    public virtual void Exit() {
       
    }
    public virtual void DoneExit() {

    }
    /// <summary>
    /// 清理
    /// </summary>
    public virtual void Clear()
    {

    }
    /// <summary>
    /// 解码全景数据中指定键的值
    /// </summary>
    /// <param name="jsondata"></param>
    /// <param name="keyStr"></param>
    protected string UnEscapePanoraData(JsonData jsondata,string keyStr)
    {   
        
        try
        {
            // The value at keyStr is URL-decoded, so "a%20b" becomes "a b"; a missing key or other
            // failure logs a warning and returns the text "null", not a null reference.
            return WWW.UnEscapeURL(jsondata[keyStr].ToString());
        }
        catch (Exception)
        {
            Debug.LogWarning("parse error---->>" + keyStr);
            return "null";          
        }

    }

    /// <summary>
    /// 解析Json数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="json"></param>
    /// <returns></returns>
    public static T ParseJsonDate<T>(string json)
    {
        try
        {

            // JsonUtility fills only the serializable fields of T; on an exception the error is
            // logged and default(T) is returned, which is null for a class.
            return JsonUtility.FromJson<T>(json);
        }
        catch (Exception ex)
        {
            Debug.Log("exception is: " + ex);
            return default(T);
        }
    }
    #endregion
}
/// <summary>
/// 全景图const
/// </summary>
public class PanoramaConst
{
    /// <summary>
    /// These texts are message, pool, panel and asset-data keys; changing one breaks every lookup
    /// still made with the old text.
    /// </summary>
    public const string LoadedScene = "LoadedScene";
    public const string PanoramaMessage = "PanoramaMessage";//全景图消息
    public const string ThumbnailMge = "ThumbnailMge";
    public const string ArrowMge = "ArrowMge";
    public const string PanoraLoadComplete = "PanoraLoadComplete";
    public const string PanoraPanelBackMge = "PanoraPanelBackMge";
    public const string RequestDetailInfo = "RequestDetailInfo";
    public const string ProductDetailInfoCallBack = "ProductDetailInfoCallBack";
    public const string RotateDownUp = "RotateDownUp";//屏幕上下滑动
    public const string PanoramaSphere = "PanoramaSphere";
    public const string PanorCameraParent = "PanorCameraParent";
    public const string PanoramaViewPanel = "PanoramaViewPanel";
    public const string PanoramaSwitchPanel = "PanoramaSwitchPanel";
    public const string ImageItem = "ImageItem";   
    /// <summary>
    /// The constant's name and its text differ, and lookups go by the text.
    /// </summary>
    public const string StoreArrowPoint = "PanoramaArrowPoint";
    public const string WorldPoint = "WorldButtonPoint";
    public const string ScreenPoint = "ScreenButtonPoint";
    public const string StreetDirArrowsRoot = "StreetDirArrowsRoot";
    public const string StoreScreenPoint = "PanoramaProductPoint";
    public const string PanoraStorePoint = "PanoraStorePoint";

    public const string g_17 = "g_17";
    public const string buoy = "buoy";

  


    public const string ProductShowRightDownPanel = "ProductShowRightDownPanel";
    public const string ProductShowRightUpPanel = "ProductShowRightUpPanel";
    public const string ProductShowLeftDownPanel = "ProductShowLeftDownPanel";
    public const string ProductShowLeftUpPanel = "ProductShowLeftUpPanel";

 
}
/// <summary>
/// 全景控制器
/// </summary>
public class PanoramaControl : Base
{

    private void OnDisable()
    {
        // The texture is cleared on the shared material, which every renderer using that material
        // sees, so the panorama image is dropped whenever this object is disabled.
        Material mat = transform.GetComponent<MeshRenderer>().sharedMaterial;
        mat.mainTexture = null;
        mat = null;
    }
    private void OnDestroy()
    {        
        // Drops the pool that PanorBtnManager.SetProductWorldPoint creates on first use.
        ObjectPoolMgr.RemovePoolByName(PanoramaConst.WorldPoint);
    }

}

/// <summary>
/// 全景引导箭头等控制类
/// </summary>
public class PanoramaPoint
{
    /// <summary>
    /// 对象池名称
    /// </summary>
    public string m_poolName;

    /// <summary>
    /// 对象点资源路劲
    /// </summary>
    public string m_pointPath;

    /// <summary>
    /// 全景引导点名称
    /// </summary>
    public string m_pointName;

    /// <summary>
    /// 全景引导点坐标
    /// </summary>
    public Vector3 m_pointPos;


    /// <summary>
    /// Payload carried with the point; PanoramaWithStreet stores a StorePointInfo here and its
    /// click handler casts back to that type.
    /// </summary>
    public object data = null;


    //点击回调
    public System.Action<object> func;
}
/// <summary>
/// 全景图
/// </summary>
public class PanoramaSphere : PanoramaBase
{
    /// <summary>
    /// 球形渲染组件
    /// </summary>
    private MeshRenderer m_render;

    public override void Creat()
    {
        // The sphere and the screen-point root are each built once; later calls keep the existing
        // objects. The sphere starts inactive and ChangePanorama shows it.
        if (Panorama == null)
        {
            Panorama = ManagerFacade.ResMgr.LoadPrefab(ManagerFacade.GameMgr.GetAssetData(PanoramaConst.PanoramaSphere).Path);
            m_render = Panorama.GetComponent<MeshRenderer>();
            Panorama.transform.localPosition = Vector3.zero;
            Panorama.SetActive(false);
        }
        if (RootScreenPoint == null)
        {
            RootScreenPoint = new GameObject("DetailProductPointRoot").transform ;
            // The root sits under the panel root and starts inactive.
            RootScreenPoint.SetParent(ManagerFacade.PanelMgr.PanelRoot.transform);
            RootScreenPoint.gameObject.SetActive(false);
        }
        
    }

    /// <summary>
    /// 加载全景图
    /// </summary>
    /// <param name="tex"></param>
    public override void ChangePanorama(Texture2D tex)
    {
        // If Creat has not run, m_render is null and the texture is ignored without an error.
        if (this.m_render == null)
        {
            return;
        }
        this.ClearRenderTexture();
        // Setting the shared material changes the texture for every renderer using that material;
        // the previous texture is cleared first.
        this.m_render.sharedMaterial.mainTexture = tex;
        Panorama.SetActive(true);
        tex = null;
        Util.ClearMemory();
    }
    /// <summary>
    /// 清理渲染的全景图
    /// </summary>
    public override void ClearRenderTexture()
    {
        // Relies on m_render being set, which ChangePanorama checks before calling this.
        if (this.m_render.sharedMaterial.mainTexture != null)
        {
            this.m_render.sharedMaterial.mainTexture = null;
        }
    }

    /// <summary>
    /// 清理
    /// </summary>
    public override void Clear()
    {
        if (this.m_render != null)
        {
            this.m_render.sharedMaterial.mainTexture = null;
            this.m_render = null;
        }
        GameObject.Destroy(this.Panorama);
        if (this.RootScreenPoint != null)
        {
            GameObject.Destroy(this.RootScreenPoint.gameObject);
        }
        Util.ClearMemory();
    }
}
/// <summary>
///全景图界面控制器
/// </summary>
public class PanoramaViewGameCtrl : Base
{


    private PanoramaManager panoraMgr;


    void Awake()
    {
        // The manager is added in Awake so it exists before Start calls CreatPanora; the
        // load-complete message later makes the view panel visible.
        panoraMgr = facade.AddManager<PanoramaManager>();
        ReceiveMessage(PanoramaConst.PanoraLoadComplete, TexLoadCompleteCallBack);

    }
    void OnDestroy()
    {
        // Undoes both Awake steps: the manager is removed and the message handler unregistered.
        facade.RemoveManager<PanoramaManager>();
        RemoveMessage(PanoramaConst.PanoraLoadComplete, TexLoadCompleteCallBack);
    }
    // Use this for initialization
    void Start()
    {
        // Builds the panorama, opens the view and waiting panels, then pushes
        // PanoramaPanelBackOnClick onto the undo stack so going back runs it.
        panoraMgr.CreatPanora(true,false);
        PanelMgr.OpenPanel(PanoramaConst.PanoramaViewPanel);
        PanelMgr.OpenPanel("LoadWaitpanel");
        //注册类型回退模块
        Singleton<StupUndoManager>.Instance.AddStackStup(PanoramaPanelBackOnClick, false);
    }
   
    /// <summary>
    /// 全景图页面关闭
    /// </summary>
    private void PanoramaPanelBackOnClick() {
        // The grey mask opens before the panorama is cleared and the exit scene loads; panoraMgr
        // is nulled, so nothing here may use it afterwards.
        PanelMaskManager.Instance.OpenGreyMaskPanel();

        this.panoraMgr.ClearPanorama();
        this.panoraMgr = null;
        SceneManager.LoadScene("ExitScenes");
    }

    /// <summary>
    /// 图片加载完成
    /// </summary>
    /// <param name="kv"></param>
    private void TexLoadCompleteCallBack(KeyValuesUpdate kv)
    {

        // The view panel is only activated here, once the image has loaded; the message payload is
        // not read.
        this.PanelMgr.GetPanel(PanoramaConst.PanoramaViewPanel).gameObject.SetActive(true);
    }


}
