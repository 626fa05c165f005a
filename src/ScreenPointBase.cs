/*
 * A screen-space hotspot that keeps its RectTransform over a 3D anchor by projecting the anchor
 * every frame. Clicking it passes the stored data to the callback taken from its PanoramaPoint.
 * InitPoint must run before it can follow anything.
 */
using UnityEngine;
using DG.Tweening;

public class ScreenPointBase : PanelBase
{ 
    protected Transform m_spacePoint;    //空间点
    private RectTransform productPanel;  //自己的面板
    protected Canvas panoramaCanvas;      //画布

    public PanoramaPoint point_data;
    /// <summary>
    /// 是否在视野范围内
    /// </summary>
    public bool isInScreen { set; get; }
    /// <summary>
    /// 是否显示界面
    /// </summary>
    public bool IsPointShow { set; get; }
    /// <summary>
    /// 回掉函数
    /// </summary>
    protected System.Action<object> clickFunc;
    protected object data;

    private void Awake()
    {
        IsPointShow = true;
        isInScreen = true;
        // The canvas of the panel root provides the camera used to turn screen positions back into
        // world positions.
        panoramaCanvas = PanelMgr.PanelRoot.GetComponent<Canvas>();
        OnAwake();
    }

    private void Update()
    {
        //实时位置计算
        PanelFollowMove();
    }

    /// <summary>
    /// Following again in LateUpdate picks up camera movement made in other Update calls during the
    /// same frame.
    /// </summary>
    private void LateUpdate()
    {
        //实时位置计算
        PanelFollowMove();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void OnAwake() { 
    
    }

    public virtual void ScreenPointBtnOnClick() {
        if (clickFunc != null) {
            clickFunc(data);  
        }
    }

    /// <summary>
    /// 商品点初始化
    /// </summary>
    /// <param name="panor_point">点数据</param>
    /// <param name="spacePoint">空间点</param>
    public void InitPoint(PanoramaPoint panor_point, Transform spacePoint)
    {
        this.point_data = panor_point;
        gameObject.transform.name = panor_point.m_pointName;
        clickFunc = panor_point.func;
        data = panor_point.data;
        m_spacePoint = spacePoint;
        productPanel = gameObject.transform.GetComponent<RectTransform>();
        PanelFollowMove();
    }

    /// <summary>
    /// 跟随移动
    /// </summary>
    private void PanelFollowMove()
    { 
        if (m_spacePoint == null || panoramaCanvas == null) {
            return;
        }
        // The anchor is projected with Camera.main, then placed in the panel's plane using the
        // canvas camera. If that fails, the panel keeps its last position.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(m_spacePoint.position);
        Vector3 worldPoint;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(productPanel, screenPoint, panoramaCanvas.worldCamera, out worldPoint))
        {
            productPanel.position = worldPoint;
        }
    }
}
