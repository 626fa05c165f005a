/*
 * Shows street panoramas and the links between them. PanoramaWithStreet accepts either a ready
 * StreetPanorama or text of the form id, underscore, JSON, which StreetPanorama.ParsePanoraData
 * turns into a dictionary of PanoraStreetData by street id. It asks PanoramaManager to show the
 * current street's image. When loading completes, it rotates the sphere, shows one arrow per
 * compass direction whose neighbour id is loaded, and places store buttons through
 * PanorBtnManager. Clicking an arrow makes that street current and loads it; clicking a store
 * sends a request message and flags the click, so Exit saves the camera angle and street data and
 * pushes an undo step that re-enters this street view. StreetData, PanoraStreetData and
 * StorePointInfo are the JsonUtility shapes.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// 街道全景类
/// </summary>
public class PanoramaWithStreet : ShowPanoramaBase
{
    /// <summary>
    /// 街道全景数据
    /// </summary>
    public StreetPanorama StreetData = new StreetPanorama();
 
    /// <summary>
    /// 街道指向箭头根物体
    /// </summary>
    GameObject arrowRoots;

    /// <summary>
    /// 街道指向箭头逻辑处理类
    /// </summary>
    StreetDirArrowPresenter arrowPresenter;

    /// <summary>
    /// 是否点击店铺按钮
    /// </summary>
    private bool isClickStoreBtn = false;



    public PanoramaWithStreet(){

    }

    /// <summary>
    /// 显示街道全景
    /// </summary>
    /// <param name="panordata"></param>
    public override void ShowPanorama( object panordata)
    {
        // base.ShowPanorama sets panoraMgr and viewPanelCtrl, which the rest of this class uses.
        base.ShowPanorama(panordata);
        this.DataType = PanorDataType.Street;
        ManagerFacade.PanelMgr.OpenPanel("LoadWaitpanel");
       
        PanoraStreetData currinfo = null;
        try
        {
            // panordata is first tried as a built StreetPanorama; if that cast throws, for example
            // on a string, the catch parses the text instead.
            this.StreetData = (StreetPanorama)panordata;
        
            currinfo = (PanoraStreetData)this.StreetData.GetCurrIdStreetData();

        }
        catch (Exception)
        {
            Debug.Log("解析string data");
            // ParsePanoraData fills the existing StreetData and returns it, or null when the text
            // cannot be parsed; on null the app reports the error and the manager enters its fail
            // state.
            this.StreetData =(StreetPanorama) this.StreetData.ParsePanoraData(panordata.ToString());
            if (this.StreetData == null)
            {
                AppManager.Ins.ErrorBackToNative("数据解析错误!!", 1);
                this.panoraMgr.EnterStateFail();
                return ;
            }
          // currId was set by ParsePanoraData from the text before the underscore.
          currinfo = (PanoraStreetData)this.StreetData.GetStreetDataWithId(this.StreetData.currId);          
        }     
        ShowPanoraStreet(currinfo);
    }
    /// <summary>
    /// 显示街道全景
    /// </summary>
    private void ShowPanoraStreet(PanoraStreetData data) {
       
        // An id with no loaded entry arrives here as null, which reports the error and shows
        // nothing.
        if (data == null) {
           
            AppManager.Ins.ErrorBackToNative("获取街道全景数据失败!", 1);
            return;
        }
        // Only the image is passed on; arrows and store buttons wait for OnPanorLoadDownCallBack.
        this.panoraMgr.ShowPanorama(data.image);
    }
   /// <summary>
   /// 下载全景完成后回调
   /// </summary>
   /// <param name="result"></param>
   public override void OnPanorLoadDownCallBack(bool result)
   {
       // A failed load leaves the current arrows and buttons untouched.
       if (!result)
           return;

        // Arrows are hidden while they are rebuilt, and the old store buttons are cleared before
        // new ones are added, so buttons do not pile up from street to street.
        if (this.arrowRoots != null) {
            this.arrowRoots.gameObject.SetActive(false);
        }
       //清漆全景点
       Singleton<PanorBtnManager>.Instance.ClearPanoramaButtons();
       
       if (this.StreetData.StreetDataCount() > 0)
       {//街景数据大于0
            // The arrow root is fetched from its pool once and reused for later streets; the pool
            // is built from the asset-data prefab the first time it is needed.
            if (this.arrowRoots == null)
            {
                if (ManagerFacade.PoolMgr.GetPool(PanoramaConst.StreetDirArrowsRoot) == null)
                {
                    GameObject pre = ManagerFacade.ResMgr.LoadPrefab(ManagerFacade.GameMgr.GetAssetData(PanoramaConst.StreetDirArrowsRoot).Path);
                    ManagerFacade.PoolMgr.CreatePool(PanoramaConst.StreetDirArrowsRoot, 1, pre);
                    pre = null;
                }
                this.arrowRoots = ManagerFacade.PoolMgr.GetObj(PanoramaConst.StreetDirArrowsRoot, false);
                this.arrowPresenter = this.arrowRoots.GetComponentInChildren<StreetDirArrowPresenter>(true);                             
            }
              PanoraStreetData currinfo = (PanoraStreetData)this.StreetData.GetStreetDataWithId(this.StreetData.currId);         
              // The sphere turns by minus the street's rotating value about Y; rotating 90 gives a
              // local Euler Y of -90.
              this.panoraMgr.m_Panorama.Panorama.transform.localRotation = Quaternion.Euler(0.0f, -currinfo.rotating, 0.0f);

              ////街道朝向处理
              arrowPresenter.RotateStreetArrow();

              ////是否显示箭头
              this.ShowDirArrow(arrowPresenter,(int)DirArrowType.East, currinfo.east_pano_street_id);
              // Each direction picks the presenter's arrow button of that ArrowType.
              this.ShowDirArrow(arrowPresenter,(int)DirArrowType.Western, currinfo.west_pano_street_id);
              this.ShowDirArrow(arrowPresenter,(int)DirArrowType.South, currinfo.south_pano_street_id);
              this.ShowDirArrow(arrowPresenter,(int)DirArrowType.North, currinfo.north_pano_street_id);
              //   显示店铺按钮
              this.ShowStorePanoraPoint(currinfo);
          }              
          // The arrow root is made visible again only after every direction and store button has
          // been set.
          this.arrowRoots.gameObject.SetActive(true); 
        
       
       
   }
   /// <summary>
   /// 进入街道全景
   /// </summary>
   public override void Enter()
   {
       // Order matters: the camera is reset, the manager's camera is initialised, then street
       // settings apply their limits and the saved angle last.
       this.panoraMgr.PanorCamera.InitialCamera();
       this.isClickStoreBtn = false;
       this.panoraMgr.InitPanoraCamera();//初始化相机
       this.SetPanoraStreetCamera();
   }
   /// <summary>
   /// 退出街道全景
   /// </summary>
   public override void Exit()
   {
       // The arrow root goes back to its pool, and the street's buttons and switch items are
       // cleared.
       ManagerFacade.PoolMgr.Release(PanoramaConst.StreetDirArrowsRoot, this.arrowRoots);
       Singleton<PanorBtnManager>.Instance.ClearPanoramaButtons();
       this.panoraMgr.ClearSwitchItems();
       // Only after a store click are the current camera angle and street data saved on the
       // manager and an undo step pushed, so going back restores this street at the same angle.
       if (this.isClickStoreBtn)
       {
           this.isClickStoreBtn = false;
           
           this.panoraMgr.cameraAngle = this.panoraMgr.PanorCamera.transform.localEulerAngles;
           Debug.Log("记录相机角度: "+this.panoraMgr.cameraAngle);
           this.panoraMgr.PanoraData = this.StreetData;
           
           Singleton<StupUndoManager>.Instance.AddStackStup(this.StupStorePanorBackOnClick,false);
       }
   }
   
   /// <summary>
   /// 清理
   /// </summary>
   public override void Clear()
   {
       if (this.StreetData!=null)
       {
           // StreetPanorama.Clear also sets its dictionary to null, after which StreetDataCount
           // reports 0.
           this.StreetData.Clear();
       }      
       this.arrowPresenter = null;
   }
    #region  =================================其他接口函数===================================
   /// <summary>
    /// 开启街道全景
   /// </summary>
   private void SetPanoraStreetCamera() {
      
       this.viewPanelCtrl.ShowGyroBtn(false, "开启");
       this.viewPanelCtrl.ShowInStoreBtn(false);                
       this.panoraMgr.PanorCamera.CloseGyroMode();
       this.panoraMgr.UsedGyroOnPlay = false;
       this.panoraMgr.IsUsedCameraAnime = false;
       this.panoraMgr.IsAutoRotate = false;

       // Vertical look is held between -89 and 25 degrees; the camera then takes the manager's
       // saved angle, which Exit records after a store click.
       this.panoraMgr.PanorCamera.LimitCameraVerAngle(-89.0f, 25f);
       this.panoraMgr.PanorCamera.SetCameraAngle(this.panoraMgr.cameraAngle);

      
   }
   /// <summary>
   /// 显示方向箭头
   /// </summary>
   /// <param name="arrowpre"></param>
   /// <param name="dirId"></param>
   /// <param name="arrowStreetId"></param>
   private void ShowDirArrow(StreetDirArrowPresenter arrowpre, int dirId, int arrowStreetId)
   {
       // An arrow shows only for a non-zero neighbour id that is also loaded; 0 or an unknown id
       // hides it. East id 12 with key 12 present shows the east arrow, wired to load street 12.
       if (arrowStreetId != 0 && this.StreetData.streetDatas.ContainsKey(arrowStreetId))
       {
          
            arrowpre.ShowArrowBtn(dirId);
            
            StreetDirArrowButton arrow = arrowpre.GetArrowBtn(dirId);
           
            arrow.SetArrowBtn(arrowStreetId,StreetArrowOnClick);
       }
       else {          
          arrowpre.HideArrowBtn(dirId);
       }             
   }
   /// <summary>
   /// 箭头按钮
   /// </summary> 
   /// <param name="data"></param>
   private void StreetArrowOnClick(object data){
       ManagerFacade.PanelMgr.OpenPanel("LoadWaitpanel");
       // The cast expects a boxed int street id.
       int streetid = (int)data;
       // currId changes before loading, so OnPanorLoadDownCallBack builds the arrows and buttons
       // for the new street.
       this.StreetData.currId= streetid;
       PanoraStreetData currStreetData = (PanoraStreetData)this.StreetData.GetStreetDataWithId(streetid);
       this.ShowPanoraStreet(currStreetData);
   }
   /// <summary>
   /// 显示店铺全景入口
   /// </summary>
   /// <param name="streetinfo"></param>
   private void ShowStorePanoraPoint(PanoraStreetData streetinfo) {      
       // Each store becomes a point in the shared store-point pool; its name comes from the store
       // id, so PanorBtnManager keeps one record per id, and x, y, z become its position under
       // WorldButtonRoot.
       if (streetinfo.store_infos != null && streetinfo.store_infos.Length > 0)
       {       
            ///显示店铺按钮
            for (int i = 0; i < streetinfo.store_infos.Length; i++)
            {
                PanoramaPoint point = new PanoramaPoint();
                StorePointInfo storeinfo = streetinfo.store_infos[i];
                point.m_pointName = "StroePoint_" + storeinfo.store_id;
                point.m_poolName = PanoramaConst.PanoraStorePoint;
                point.m_pointPath = ManagerFacade.GameMgr.GetAssetData(PanoramaConst.PanoraStorePoint).Path;
                point.m_pointPos = new Vector3(storeinfo.x, storeinfo.y, storeinfo.z);
                point.data = storeinfo;
                point.func = StorePointBtnOnClick;
                Singleton<PanorBtnManager>.Instance.AddButton(point);

            }

       }

   }
   #endregion
   #region  ==================================按钮按钮回调=================================

   /// <summary>
   /// 点击店铺按钮
   /// </summary>
   /// <param name="data"></param>
   private void StorePointBtnOnClick(object data)
   {
       Debug.Log ("点击店铺按钮"); 
       if (data == null)
           return;
       StorePointInfo currInfo = (StorePointInfo)data; 
       // The flag makes the following Exit save the camera angle and street data; the store id
       // travels as the message value.
       isClickStoreBtn = true;
       
       MessageCenter.SendMessage("StoreRequestPamora", new KeyValuesUpdate(null, currInfo.store_id));
      
        this.panoraMgr.IsShowStoreBtn = true;


   }

   /// <summary>
   /// 退出店铺全景返回
   /// </summary>
   public void StupStorePanorBackOnClick()
   {
       Debug.Log("店铺全景返回");
       // Clears the current state and everything this street view created before re-entering
       // through the manager's node.
       this.panoraMgr.SetCurrState(null);       
       if (ObjectPoolManager.Ins.GetPool(PanoramaConst.StreetDirArrowsRoot) != null) {
            ObjectPoolManager.Ins.Release(PanoramaConst.StreetDirArrowsRoot, this.arrowRoots); 
       }
      
       this.panoraMgr.PanorCamera.StopAllCoroutines();
       Singleton<PanorBtnManager>.Instance.ClearPanoramaButtons();
       this.panoraMgr.ClearSwitchItems();
       this.panoraMgr.HideThumbSwitch();
       PanorNode node= this.panoraMgr.panorNode;
       // Re-enters as a street panorama with the saved street data.
       node.type = (int)PanorDataType.Street;
       // The saved data is moved into the node and cleared on the manager, so it serves a single
       // return.
       node.data = this.panoraMgr.PanoraData;
       this.panoraMgr.PanoraData = null;
       this.panoraMgr.EnterPanoramaState(node);
   }


    #endregion

}
//**********************************************街道全景一组数据*************************
/// <summary>
/// 街道全景数据
/// </summary>
public class StreetPanorama : IPanoramaData {

    /// <summary>
    /// Starts at 0, which ShowDirArrow also treats as no street.
    /// </summary>
    public int currId = 0;//当前全景图的Id
    /// <summary>
    /// Keyed by pano_street_id; ParsePanoraData fills it and Clear sets it to null.
    /// </summary>
    public Dictionary<int,PanoraStreetData> streetDatas = new Dictionary<int, PanoraStreetData>();
   public object GetCurrIdStreetData() { 
       return GetStreetDataWithId(this.currId);
   }
   /// <summary>
   /// 通过街道Id获取街道信息
   /// </summary>
   /// <param name="streetId"></param>
   /// <returns></returns>
   public object GetStreetDataWithId(int streetId){       
     return GetStreetDataWithId(this.streetDatas, streetId);
   }
   /// <summary>
   /// 从指定数据中通过Id获取街道信息
   /// </summary>
   /// <param name="alldata"></param>
   /// <param name="id"></param>
   /// <returns></returns>
   public object GetStreetDataWithId(Dictionary<int, PanoraStreetData> alldata, int id)
   {
       // Returns the entry boxed as object, or null for an id not in alldata.
       PanoraStreetData value = null;
       alldata.TryGetValue(id,out value);
       if (value!=null)
       {
           return value;
       }
       return null;
   }
   /// <summary>
   /// 街景个数
   /// </summary>
   /// <returns></returns>
   public int StreetDataCount() {
       // The dictionary is null after Clear, and the count is reported as 0 then.
       if (this.streetDatas!=null) {
           return this.streetDatas.Count;
       }
       return 0;
   }

   /// <summary>
   /// 清理
   /// </summary>
   public void Clear() {
       if (this.streetDatas!=null)
       {
           this.streetDatas.Clear();
           this.streetDatas = null;
       }
   }
   /// <summary>
   /// 解析数据
   /// </summary>
   /// <param name="data"></param>
   /// <returns></returns>
    public object ParsePanoraData(string data) {
       try
       {//解析当前图的Id
           // The text is the current id, an underscore, then JSON, so "12_{...}" gives currId 12
           // and parses the rest as StreetData. A missing underscore or a repeated pano_street_id
           // throws and returns null, keeping any entries added before the failure.
           string currIddata = data.Substring(0, data.IndexOf('_'));
           this.currId = int.Parse(currIddata);

           //解析全景数据
           string streetJson = data.Substring(data.IndexOf('_') + 1);         
           StreetData sd = JsonUtility.FromJson<StreetData>(streetJson);
           for (int k = 0; k < sd.data.Length; k++)
           {
               PanoraStreetData streetdata = sd.data[k];
               this.streetDatas.Add(streetdata.pano_street_id, streetdata);
           }
       }
       catch (Exception ex)
       {
           Debug.Log(ex);
           return null;
       }
       return this;

   }

}

#region ========================================街道全景数据===========================================
/// <summary>
/// 解析街道全景
/// </summary>
[System.Serializable]
    public class StreetData {
        public string code;
        public string msg;
        /// <summary>
        /// Field names must match the JSON keys, since JsonUtility maps them by name.
        /// </summary>
        public PanoraStreetData[] data;

    }

/// <summary>
/// 街道数据
/// </summary>
[System.Serializable]
    public class PanoraStreetData
    {
        /// <summary>
        /// Becomes the dictionary key; the four direction fields name neighbour streets, with 0
        /// meaning none.
        /// </summary>
        public int pano_street_id;
        public string image;
        /// <summary>
        /// Degrees, applied negated about the sphere's Y axis.
        /// </summary>
        public float rotating;
        public int east_pano_street_id;
        public int west_pano_street_id;
        public int south_pano_street_id;
        public int north_pano_street_id;
        public StorePointInfo[] store_infos;
    }
/// <summary>
/// 店铺点信息
/// </summary>
[System.Serializable]
    public class StorePointInfo
    {
        public string store_name;
        public int store_id;
        /// <summary>
        /// Used directly as the marker's local position under WorldButtonRoot.
        /// </summary>
        public float x;
        public float y;
        public float z;
    }
#endregion
