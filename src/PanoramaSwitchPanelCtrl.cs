/*
 * Drives the panorama switching overlay: a thumbnail strip with an info panel above it, a bottom
 * button bar, a show-all button, and the screenshot cross-fade used while a new panorama loads.
 * Four paused DOTween tweeners with auto-kill off are built in InitPanelTweener and replayed
 * forward and backward by the two button handlers. The flags switchMove and buttomMove record
 * which panels are moved out, so that clicks and completion callbacks pick the right next step.
 * SwitchPanorama captures the bound camera into oldImage and asks PanoramaManager for the new
 * picture. The "PanoraLoadComplete" message then starts a coroutine that highlights the matching
 * thumbnail and fades the capture out. Binding must run before SwitchPanorama, because the capture
 * renders through currCamera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;

public class PanoramaSwitchPanelCtrl : PanelBase,IPointerEnterHandler,IPointerExitHandler
{
    private GameObject switchPanoramaPanel;
    private GameObject infoTopPanel;
    [HideInInspector]
    public Transform thumbItemRoot;
    /// <summary>
    /// Overlay that holds oldImage; it is shown while a switch loads and hidden again by
    /// ClearScreenTexture.
    /// </summary>
    private Transform loadingImage;
    private Image oldImage;
    private Transform buttomBGImage;

    private Camera currCamera;
    /// <summary>
    /// Thumbnail objects keyed by SwitchItem name; AddPanoraThumb skips names already present, and
    /// SwitchSelectItem looks items up here.
    /// </summary>
    private Dictionary<string, GameObject> m_SwitchItems;

    private RectTransform panorInfoTopRect;              //场景信息
    private RectTransform switchImageScrollView;         //切换面板
    private RectTransform buttomPanel;                    //按钮面板

    private Button sceneSelectBtn;
    private Button showAllButton;
    private Text PanoraInfoTxt;

    /// <summary>
    /// Built paused with auto-kill off in InitPanelTweener, so each can be replayed forward and
    /// backward any number of times.
    /// </summary>
    private Tweener topPanelTweener;
    private Tweener switchImageTweener;
    private Tweener buttomPanelTweener;
    private Tweener allBtnRotateTweener;

    /// <summary>
    /// Read by the fade coroutine: the current item is highlighted only while the thumb strip is
    /// open.
    /// </summary>
    private bool isThumbOpen = false;
    /// <summary>
    /// True while the thumbnail scroll view and the top panel sit at their start positions; false
    /// once they have been played forward.
    /// </summary>
    private bool switchMove = true;
    /// <summary>
    /// True while the bottom panel and the show-all button are at rest; false once the bottom panel
    /// has been played forward.
    /// </summary>
    private bool buttomMove = true;
    /// <summary>
    /// Set by ButtomPanelBackWard and cleared by OnButtomStepComplete, so the step callback
    /// reverses the switch panel once per backward play.
    /// </summary>
    private bool isButtomStartMove = true;
    /// <summary>
    /// Name of the panorama being switched to; it is kept until the load completes so the fade
    /// coroutine can select its thumbnail.
    /// </summary>
    private string currItemName;

    private void Awake()
    {
        m_SwitchItems = new Dictionary<string, GameObject>();

        // Every child is found by a fixed path; if a child is renamed, Find returns null and the
        // following member access throws.
        switchPanoramaPanel = transform.Find("SwitchPanoramaPanel").gameObject;
        thumbItemRoot = transform.Find("SwitchPanoramaPanel/SwitchMaskImage/SwitchImageScrollView/Viewport/Content");

        loadingImage = transform.Find("LoadingPanel");
        buttomBGImage = transform.Find("ButtomBGImage");
        oldImage = transform.Find("LoadingPanel/oldImage").GetComponent<Image>();

        panorInfoTopRect = transform.Find("PanorInfoTopPanel").GetComponent<RectTransform>();
        switchImageScrollView = transform.Find("SwitchPanoramaPanel/SwitchMaskImage/SwitchImageScrollView").GetComponent<RectTransform>();
        buttomPanel = transform.Find("SwitchPanoramaPanel/ButtomPanel").GetComponent<RectTransform>();

        sceneSelectBtn = transform.Find("SwitchPanoramaPanel/ButtomPanel/SceneSelectBtn").GetComponent<Button>();
        showAllButton = transform.Find("ShowAllButton").GetComponent<Button>();

        infoTopPanel = transform.Find("PanorInfoTopPanel").gameObject;
        PanoraInfoTxt = transform.Find("PanorInfoTopPanel/PanorInfoScall/Viewport/PanorInfoTxt").GetComponent<Text>();

        // The info text starts empty and its panel hidden until ShowPanoramaInfo fills them.
        PanoraInfoTxt.text = null;
        infoTopPanel.SetActive(false);

        RegisterButtonOnClick(sceneSelectBtn, SceneSelectBtnOnClick);
        RegisterButtonOnClick(showAllButton, ShowAllButtonOnClick);
    }

    public override void OnAddListener()
    {
        // OnRemoveLister removes this subscription under the same name and handler, so the pair
        // must stay matched.
        ReceiveMessage("PanoraLoadComplete", LoadPanoraCompleteCallBack);
    }

    public override void OnRemoveLister()
    {
        RemoveMessage("PanoraLoadComplete", LoadPanoraCompleteCallBack);
    }

    public override void OnInit()
    {
        // The strip is hidden first; the tweeners built next compute their end positions from the
        // panels' current local positions.
        CloseThumbSwitch();
        InitPanelTweener();
    }

    private void OnDestroy()
    {
        currCamera = null;
        switchPanoramaPanel = null;
    }

    private void InitPanelTweener()
    {
        topPanelTweener.Kill(false);
        switchImageTweener.Kill(false);
        buttomPanelTweener.Kill(false);
        allBtnRotateTweener.Kill(false);

        // Each end value is the current local Y minus a height. The top panel and the scroll view
        // both drop by the scroll view's height, and the bottom bar's parent drops by the bottom
        // panel's height. Example: a scroll view at y 0 with height 200 ends at y -200. Calling
        // this while a panel is moved out bakes that offset into the new end value.
        topPanelTweener = panorInfoTopRect.transform.DOLocalMoveY(panorInfoTopRect.localPosition.y - switchImageScrollView.rect.height, 0.5f, false);
        topPanelTweener.SetAutoKill(false);
        topPanelTweener.Pause();

        switchImageTweener = switchImageScrollView.transform.DOLocalMoveY(switchImageScrollView.localPosition.y - switchImageScrollView.rect.height, 0.5f, false);
        switchImageTweener.SetAutoKill(false);
        switchImageTweener.Pause();

        buttomPanelTweener = buttomPanel.parent.transform.DOLocalMoveY(buttomPanel.parent.transform.localPosition.y - buttomPanel.rect.height, 0.5f, false);
        buttomPanelTweener.SetAutoKill(false);
        buttomPanelTweener.Pause();

        // Turns the show-all button half a turn about Z; it is played together with the bottom
        // panel, so the button's orientation follows that panel's state.
        allBtnRotateTweener = showAllButton.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, 180), 0.5f, RotateMode.Fast);
        allBtnRotateTweener.SetAutoKill(false);
        allBtnRotateTweener.Pause();
    }

    private void DebugPanelPosition()
    {
        Debug.Log("panorInfoTopRect:" + panorInfoTopRect.localPosition);
        Debug.Log("switchImageScrollView: " + switchImageScrollView.localPosition);
        Debug.Log("buttomPanel: " + buttomPanel.localPosition);
    }

    /// <summary>
    /// 场景选择按钮点击
    /// </summary>
    private void SceneSelectBtnOnClick()
    {
        Debug.Log("点击场景选择按钮==");
        // Moves the strip out only when both panels are at rest. DOPlayForward on the rect plays
        // every tween targeting that transform, which includes the tweener from InitPanelTweener.
        // switchMove is cleared first, so OnMoveComplete, if already hooked to this tween, does
        // nothing when it completes.
        if (switchMove && buttomMove)
        {
            switchMove = false;
            switchImageScrollView.DOPlayForward();
            panorInfoTopRect.DOPlayForward();            
        }
        else
        {
            SwitchItemBackWard();
        }
        DebugPanelPosition();
    }

    /// <summary>
    /// 切换面板向下移动
    /// </summary>
    private void SwitchItemBackWard()
    {
        // While the bottom panel is out, the strip stays put; OnButtomStepComplete reverses it
        // after the bottom panel returns.
        if (!buttomMove)
        {
            return;
        }

        switchImageScrollView.DOPlayBackwards();
        panorInfoTopRect.DOPlayBackwards();
        switchMove = true;
        DebugPanelPosition();
    }


    /// <summary>
    /// 移动全部隐藏的按钮点击
    /// </summary>
    private void ShowAllButtonOnClick()
    {
        Debug.Log("点击全部移动隐藏按钮==");
        
        // Handles three states. When both panels are at rest, the strip moves out first and
        // OnMoveComplete then moves the bottom bar. When the strip is already out, the bottom bar
        // moves at once. When the bottom bar is out, everything returns through
        // ButtomPanelBackWard.
        if (buttomMove)
        {


            if (switchMove)
            {
                 
                Debug.Log("Switch移动==");
                switchImageTweener.PlayForward();
                panorInfoTopRect.DOPlayForward();
                // OnComplete replaces any earlier handler on this tweener, so repeated clicks
                // still leave a single callback.
                switchImageTweener.OnComplete(OnMoveComplete);
            }
            else
            {
                Debug.Log("ButtomPlayForward==");
                buttomPanelTweener.PlayForward();
                allBtnRotateTweener.PlayForward();
                buttomMove = false;
            } 

        }
        else
        {
           ButtomPanelBackWard();
        }
        DebugPanelPosition();

    }

    /// <summary>
    /// 动画移动完成
    /// </summary>
    private void OnMoveComplete()
    {
        Debug.Log("动画结束回调====");
        // switchMove is still true only on the show-all path; after a scene-select click it is
        // already false, so completion of the same tween leaves the bottom bar alone.
        if (switchMove)
        {
            allBtnRotateTweener.PlayForward();
            buttomPanelTweener.PlayForward();
            switchMove = false;
            buttomMove = false;
        }
        DebugPanelPosition();
    }

    /// <summary>
    /// 底部面板向下移动
    /// </summary>
    private void ButtomPanelBackWard()
    {
        Debug.Log("Buttom向上移动==");
        // Arms OnButtomStepComplete, which fires when the backward play reaches the start; the
        // hook stays on the tweener for later plays as well.
        isButtomStartMove = true;
        buttomPanelTweener.PlayBackwards();
        buttomPanelTweener.OnStepComplete(OnButtomStepComplete);
        allBtnRotateTweener.PlayBackwards();
        DebugPanelPosition();
    }

    /// <summary>
    /// Buttom Panel 回头移动完成
    /// </summary>
    private void OnButtomStepComplete()
    {
        Debug.Log("ButtomPanelMoveComplete==" + buttomMove + "===" + switchMove);
        // isButtomStartMove limits this to the first step completion after a backward play. A
        // later forward play of the bottom bar also fires this callback, but it finds the flag
        // already cleared.
        if (!buttomMove && isButtomStartMove)
        {
            switchImageTweener.PlayBackwards();
            panorInfoTopRect.DOPlayBackwards();
            switchMove = true;
            buttomMove = true;
            isButtomStartMove = false;
        }
        DebugPanelPosition();
    }

    private void InitItemPosition()
    {
        // Returns the panels to rest. When the bottom bar is out, SwitchItemBackWard returns
        // early, and the strip is reversed by the bottom bar's step callback instead.
        if (!buttomMove)
        {
            ButtomPanelBackWard();
        }
        if (!switchMove)
        {
            SwitchItemBackWard();
        }
    }


    /// <summary>
    /// 绑定切换全景所用相机
    /// </summary>
    /// <param name="panoraCam"></param>
    public void Binding(PanorCameraControl panoraCam)
    {
        // currCamera is the camera CaptureScreen renders from. Each call also lowers the overlay
        // canvas's sortingOrder by one, for example 5 becomes 4, so repeated calls keep lowering
        // it.
        currCamera = panoraCam.gameObject.GetComponent<Camera>();
        Canvas switchCanvas = transform.GetComponent<Canvas>();

        //改变Canvas渲染顺序
        if ((switchCanvas != null))
        {
            switchCanvas.sortingOrder--;
        }

    }

    /// <summary>
    /// 打开Thumb切换界面
    /// </summary>
    public void OpenThumbSwitch()
    {
        infoTopPanel.SetActive(true);
        switchPanoramaPanel.SetActive(true);
        showAllButton.gameObject.SetActive(true);
        buttomBGImage.gameObject.SetActive(true);

        isThumbOpen = true;
    }

    /// <summary>
    /// 关闭Thumb切换界面
    /// </summary>
    public void CloseThumbSwitch()
    {
        infoTopPanel.SetActive(false);
        switchPanoramaPanel.SetActive(false);
        showAllButton.gameObject .SetActive(false);
        buttomBGImage.gameObject.SetActive(false);
        isThumbOpen = false;
    }

    /// <summary>
    /// 显示海报信息
    /// </summary>
    /// <param name="infotxt">信息文自</param>
    public void ShowPanoramaInfo(string infotxt)
    {
        infoTopPanel.SetActive(true);
        PanoraInfoTxt.text = infotxt;

        Debug.Log("txtHeight==========" + PanoraInfoTxt.rectTransform.anchoredPosition);

    }

    /// <summary>
    /// 隐藏海报信息
    /// </summary>
    public void HidePanoramaInfo()
    {
        infoTopPanel.SetActive(false);
        PanoraInfoTxt.text = null;
    }

    /// <summary>
    /// 添加全景切换缩略图
    /// </summary>
    public void AddPanoraThumb(SwitchItem switchItem)
    {
        // A null item or a name already present is ignored, so each name maps to exactly one
        // thumbnail.
        if (switchItem == null || m_SwitchItems.ContainsKey(switchItem.name))
        {
            return;
        }
        // The pool is created lazily on first use, from the asset path registered under the same
        // key.
        if (ManagerFacade.PoolMgr.GetPool("ImageItem") == null)
        {
            AssetData ad = ManagerFacade.GameMgr.GetAssetData("ImageItem");
            GameObject goImageItem = UnityEngine.Object.Instantiate(Resources.Load(ad.Path)) as GameObject;
            ManagerFacade.PoolMgr.CreatePool("ImageItem", 0, goImageItem);
        }
        GameObject go = ManagerFacade.PoolMgr.GetObj("ImageItem",true);
        // Naming the object after the item lets SwitchSelectItem pass currItem.name to the scroll
        // controller.
        go.name = switchItem.name;
        SwitchImageItem sp = go.GetComponent<SwitchImageItem>();
        sp.InitSwitchItem(switchItem);
        go.transform.SetParent(thumbItemRoot);
        // Local position and scale are reset after reparenting under the thumbnail Content.
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        m_SwitchItems.Add(switchItem.name, go);
    }

    /// <summary>
    /// 清除切换面板
    /// </summary>
    public void ClearSwitchPanel()
    {
        // Thumbnails are destroyed here rather than returned to the pool.
        ClearSwitchItemList();

        if (oldImage!=null)
        {
            oldImage.sprite = null;
        }
    }

    /// <summary>
    /// 这里用到参数url是因为之前MiniServer中的Resources抽取到manager中
    /// </summary>
    /// <param name="itemName"></param>
    /// <param name="panorUrl"></param>

    public void SwitchPanorama(string itemName,string panorUrl)
    {

        Debug.Log("切换全景动作=="+itemName);

        currItemName = itemName;

        // The old view is captured and covered before the new picture is requested.
        InitSwitchPanor();
        SwitchPanoramaItem(panorUrl);
    }

    /// <summary>
    /// 这里用到参数url是因为之前MiniServer中的Resources抽取到manager中
    /// </summary>
    /// <param name="url"></param>
    public void SwitchPanoramaItem(string url)
    {
        ManagerFacade.PanelMgr.OpenPanel("LoadWaitpanel");
        Debug.Log("=========="+ url);
        // Loading ends with the PanoraLoadComplete message, which LoadPanoraCompleteCallBack
        // handles.
        PanoramaManager.Instance.ShowPanorama(url);
    }

    /// <summary>
    /// 全景完成回调
    /// </summary>
    /// <param name="kv"></param>
    private void LoadPanoraCompleteCallBack(KeyValuesUpdate kv)
    {
        Debug.Log("完成回调====");
        // Started by its string name so that StopCoroutine in InitSwitchPanor, which uses the same
        // string, can stop it.
        StartCoroutine("OnPanoramaPicLoadComplete");
    }

    #region 全景切换时图片淡入淡出
    /// <summary>
    /// 初始切换全景得到的图片
    /// </summary>
    private void InitSwitchPanor()
    {
        //设置截屏尺寸        
        Rect rect = new Rect(0, 0, Screen.width, Screen .height);
        //生成图片                                         
        Texture2D temp = CaptureScreen(currCamera, rect);
        // The screenshot is shown fully opaque over the scene and hides the switch until the fade
        // runs.
        oldImage.sprite = Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), new Vector2(0.5f, 0.5f));
        oldImage.color = new Color(oldImage.color.r, oldImage.color.g, oldImage.color.b, 1.0f);


        // A fade still running from the previous switch would uncover this one.
        StopCoroutine("OnPanoramaPicLoadComplete");
         loadingImage.gameObject.SetActive(true);
        PanoramaManager.Instance.m_Panorama.ClearRenderTexture();

    }

    public IEnumerator OnPanoramaPicLoadComplete()
    {
        // Starts from the current alpha, which is 1 after InitSwitchPanor. At 0.02 per frame it
        // reaches zero in about 50 frames, after which ClearScreenTexture hides and releases the
        // image.
        float alpha = this.oldImage.color.a;
        if (isThumbOpen)
        {
            Debug.Log("Item 切换====="+ currItemName);
            SwitchSelectItem(currItemName);
        }

        yield return null;

        //渐变为透明   
        while (oldImage.color.a > 0)
        {
            alpha -= 0.02f;
            oldImage.color = new Color(oldImage.color.r, oldImage.color.g, oldImage.color.b, alpha);
            yield return null;
        }
        ClearScreenTexture(loadingImage.gameObject);
    }

    /// <summary>
    /// 切换选中的Item
    /// </summary>
    /// <param name="itemName"></param>
    private void SwitchSelectItem(string itemName)
    {
        GameObject currItem;
        m_SwitchItems.TryGetValue(itemName, out currItem);
        // TryGetValue leaves currItem null for an unknown name, so unmatched names do nothing.
        if (currItem==null)
        {
            return;
        }
        // The selection changes only while the thumbnail Content object is active.
        if (currItem.transform.parent.gameObject.activeSelf)
        {
            UnSelectAllItemStatu();
            currItem.GetComponent<SwitchImageItem>().SelfeSelectStatu(true);
            Debug.Log("Item状态====="+ currItem.gameObject.activeSelf);
            if (this.gameObject.activeSelf)
            {
                //在开关打开状态下
                SwitchImageItemMoveCtrl.Instance.ClearAndSetScrollImageSelect(currItem.name);
            }
        }
    }

    /// <summary>
    /// 取消全部选中
    /// </summary>
    private void UnSelectAllItemStatu()
    {
        foreach (KeyValuePair<string, GameObject> item in m_SwitchItems)
        {
            Debug.Log("全部不选中状态===");
            item.Value.GetComponent<SwitchImageItem>().SelfeSelectStatu(false);
        }
    }

    /// <summary>
    /// 切换时清空切换面板的记录，不销毁对象
    /// </summary>
    public void ClearItemListUnDestroy()
    {

        // Drops the records but leaves the objects in place, so AddPanoraThumb will accept the
        // same names again.
        if (m_SwitchItems!=null)
        {
            m_SwitchItems.Clear();
        }
    }

    /// <summary>
    /// 清空切换面板Item
    /// </summary>
    private void ClearSwitchItemList()
    {
        if (m_SwitchItems.Count > 0)
        {
            foreach (KeyValuePair<string, GameObject> item in m_SwitchItems)
            {
                UnityEngine.Object.Destroy(item.Value);
            }
        }
        m_SwitchItems.Clear();
    }

    /// <summary>
    /// 清理截图的图片数据
    /// </summary>
    private void ClearScreenTexture(GameObject loading)
    {
        PanoramaManager.Instance.IsClickPoint = false;

        loading.SetActive(false);
        oldImage.color = new Color(oldImage.color.r, oldImage.color.g, oldImage.color.b, 0.0f);
        oldImage.sprite = null;
        Util.ClearMemory();
    }

    /// <summary>
    /// 直接截屏
    /// </summary>
    /// <returns></returns>
    public Texture2D CaptureScreen(Rect rect)
    {
        // Reads from whatever render target is currently active, unlike the camera overload.
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        return screenShot;
    }

    /// <summary>
    /// 使用相机截屏的方法
    /// </summary>
    /// <param name="c"></param>
    /// <param name="r"></param>
    /// <returns></returns>
    private Texture2D CaptureScreen(Camera c, Rect r)
    {
        // Renders the camera once into a temporary texture of the rect's size with 24-bit depth
        // and copies it into a new Texture2D. It then sets the camera target and
        // RenderTexture.active back to null and destroys the temporary texture.
        RenderTexture rt = new RenderTexture((int)r.width, (int)r.height, 24, RenderTextureFormat.ARGB32);
        c.targetTexture = rt;
        c.Render();
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)r.width, (int)r.height, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(r, 0, 0);// 注：这个时候，它是从RenderTexture.active中读取像素
        screenShot.Apply();

        Debug.Log("当前相机===" + c.transform.parent.name);
        c.targetTexture = null;
        RenderTexture.active = null; // added to avoid errors
        UnityEngine.Object.Destroy(rt);
        Debug.Log("截取图片成功====");
        return screenShot;
    }

    #endregion


    public void OnPointerEnter(PointerEventData eventData)
    {
        // While the pointer is over this panel, the static flag stops camera rotation;
        // OnPointerExit restores it.
        CameraBase.IsCanRotateOnUI = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CameraBase.IsCanRotateOnUI = true;
    }


}
