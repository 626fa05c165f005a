/*
 * Loads UI panel prefabs on demand under one root canvas, caches them by name, and shows or hides
 * them according to each panel's show type. Opening goes from GetPanel or OpenPanel through
 * LoadPanelFromAllDictionary, which returns the cached panel or loads it, to _ShowPanelByType.
 * That method sends Normal panels to the current-panel dictionary, CanToStack panels onto a back
 * stack, and HideOther panels to the dictionary after hiding everything else. HideOrReturnPanel
 * takes the reverse route by the same type. Awake must run before any open call, because it
 * creates the collections and the root canvas that loaded panels are parented to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class PanelManager : Manager
{
    /// <summary>
    /// Cache of every instantiated panel, keyed by the name taken from its asset data; entries stay
    /// until ClearAllPanel.
    /// </summary>
    private Dictionary<string, PanelBase> _DicAllLoadedPanel;//所有加载出来的面板 
    /// <summary>
    /// Normal and HideOther panels currently shown; CanToStack panels are tracked only in the stack
    /// below.
    /// </summary>
    private Dictionary<string, PanelBase> _DicCurrentPanel;//当前正常显示的面板
    /// <summary>
    /// Back stack of CanToStack panels; the top is the active one, and those under it were frozen
    /// by PushUIPanel.
    /// </summary>
    private Stack<PanelBase> _StackCurrentPanel;//当前栈里面的界面。
    private GameObject m_panelRoot;
    private CanvasScaler m_panelRootScaler;

    /// <summary>
    /// Resolves the instance through AppFacade on every call rather than caching it.
    /// </summary>
    public static PanelManager Ins{
        get{
            return AppFacade.Instance.GetManager<PanelManager>();
        }
    }

    public CanvasScaler PanelRootScaler{
        get{
            return m_panelRootScaler;
        }
        set{
            m_panelRootScaler=value;
        }
    }

    public GameObject PanelRoot {
        get{
            return m_panelRoot;
        }
        set{
            m_panelRoot=value;
        }
    }


    public void Awake()
    {
        _DicAllLoadedPanel = new Dictionary<string, PanelBase>();
        _DicCurrentPanel = new Dictionary<string, PanelBase>();
        _StackCurrentPanel = new Stack<PanelBase>();
        InitPanelRootCanvas();
    }

    /// <summary>
    /// Returns the cached panel, or loads it inactive on first use, but never shows it; returns
    /// null for an empty name or when no asset data exists.
    /// </summary>
    public PanelBase GetPanel(string panelName)
    {
        if (string.IsNullOrEmpty(panelName))
        {
            return null;
        }
        PanelBase pb = LoadPanelFromAllDictionary(panelName);
        if (pb == null)
        {
            return null;
        }
        return pb;
    }
    /// <summary>
    /// Opens first and hides second; a null name skips that step.
    /// </summary>
    public void OpenPanelHideOther(string openPanel,string hidePanel)
    {
       if(openPanel!=null)
        {
            this.OpenPanel(openPanel);
        }
        if (hidePanel != null)
        {
            this.HideOrReturnPanel(hidePanel);
        }
    }
    public PanelBase OpenPanel(string panelName)
    {
        if (string.IsNullOrEmpty(panelName))
        {
            return null;
        }
        PanelBase pb = LoadPanelFromAllDictionary(panelName);
        if (pb == null)
        {
            return pb;
        }
        // Only panels that were found or loaded reach the type-specific show logic.
        _ShowPanelByType(panelName, pb);
        return pb;
    }

    /// <summary>
    /// 隐藏UI显示上一个 或 后关闭的UI
    /// </summary>
    public void HideOrReturnPanel(string panelName)
    {
        Debug.Log("隐藏面板==="+panelName);
        PanelBase currentPanel = null;
        // Only loaded panels can be hidden; an unknown name returns quietly.
        if (!this._DicAllLoadedPanel.TryGetValue(panelName, out currentPanel))
        {
            return;
        }
        switch (currentPanel.CurrPanelType._panelShowType)
        {
            case PanelShowType.Normal:
              
                HideUINormal(panelName);
                break;
            case PanelShowType.CanToStack:
                // A CanToStack panel is hidden by popping the stack top, which returns to the
                // panel beneath it.
                PopUIPanel();
                break;
            case PanelShowType.HideOther:
                HideUIShowOther(panelName);
                break;
            default:
                break;
        }
    }

    public void ClearAllPanel()
    {
        foreach (var item in _DicAllLoadedPanel)
        {

            // Listeners are removed before each GameObject is destroyed, and the three collections
            // are emptied afterwards so no entry points to a destroyed panel.
            item.Value.OnRemoveLister();
            GameObject.Destroy(item.Value.gameObject);
        }
        _DicAllLoadedPanel.Clear();
        _DicCurrentPanel.Clear();
        _StackCurrentPanel.Clear();
    }


    /// <summary>
    /// 出栈操作  只在CanToStack类型面板中使用
    /// </summary>
    public void PopUIPanel()
    {
        //出栈之前需要把之前的UI界面隐藏
        if (_StackCurrentPanel.Count >= 2)
        {
            // With two or more entries, the top is hidden and the new top is redisplayed; for
            // example, stack A B C D pops D, hides it, and redisplays C, which PushUIPanel had
            // frozen.
            PanelBase panelBase = _StackCurrentPanel.Pop();
            panelBase.Hide();
            
            PanelBase panelBase2 = _StackCurrentPanel.Peek();//A   B   C D 出栈到C界面    BC界面都显示  
            panelBase2.Redisplay();
        }
        else if (_StackCurrentPanel.Count == 1)
        {
            Debug.Log("要出站栈内个数==="+this._StackCurrentPanel.Count);
            // With one entry the stack is emptied and nothing is redisplayed; an empty stack does
            // nothing.
            PanelBase panelBase = _StackCurrentPanel.Pop();
            Debug.Log("出栈面板==="+panelBase.transform.name);
            panelBase.Hide();
        }
    }
    public int GetPanelStackCount()
    {
        return _StackCurrentPanel.Count;
    }

    /// <summary>
    /// 初始化panelroot跟节点
    /// </summary>
    private void InitPanelRootCanvas()
    {

        // Called from Awake; PanelRoot must exist before any LoadPanelResource call, since every
        // panel is parented under it.
        PanelRoot = ResMgr.LoadPrefab("PanelRootCanvas");
        PanelRoot.transform.SetParent(this.transform);
        PanelRootScaler = PanelRoot.GetComponent<CanvasScaler>();
    }
    private void HideUINormal(string uiName)
    {
        PanelBase panelBase = null;
        // Panels not in the current dictionary, including stacked ones, are ignored.
        if (!_DicCurrentPanel.TryGetValue(uiName, out panelBase))
        {
            return;
        }
        if (panelBase != null)
        {
            panelBase.Hide();
            _DicCurrentPanel.Remove(uiName);
        }
    }

    private void HideUIShowOther(string uiName)
    {
        PanelBase panelBase = null;
        if (!_DicCurrentPanel.TryGetValue(uiName, out panelBase))
        {
            return;
        }
        if (panelBase != null)
        {
            panelBase.Hide();
            // Removal comes before AllUIShowOrHide(true), so the panel being closed is not
            // redisplayed along with the panels it had hidden.
            _DicCurrentPanel.Remove(uiName);
            AllUIShowOrHide(true);
        }
    }
    private void _ShowPanelByType(string panelName, PanelBase panelBase)
    {
        switch (panelBase.CurrPanelType._panelShowType)
        {
            case PanelShowType.Normal:
                ShowUINormal(panelName);
                break;
            case PanelShowType.CanToStack:
                PushUIPanel(panelName);
                break;
            case PanelShowType.HideOther:
                ShowUICloseOther(panelName);
                break;
            default:
                break;
        }
    }

    private void ShowUICloseOther(string uiName)
    {
        Debug.Log("开始关闭其他面板==");
        PanelBase panelBase = null;
        // An already shown panel returns before anything is hidden, so a repeated open leaves the
        // screen unchanged.
        if (_DicCurrentPanel.TryGetValue(uiName, out panelBase))
        {
            return;
        }
        Debug.Log("关闭其他面板==");
        // Hiding runs before the new panel is added, so it is the only one left visible;
        // HideUIShowOther later redisplays the rest.
        AllUIShowOrHide(false);
        AddUIToCurrentDic(uiName);
    }

    private void AllUIShowOrHide(bool isShow)
    {
        // Acts on the whole current dictionary and on every stack entry, not only the stack top.
        foreach (var item in _DicCurrentPanel.Values)
        {
            if (isShow)
            {
                item.Redisplay();
            }
            else
            {
                Debug.Log("隐藏其他的面板==="+item.transform.name);
                // Frozen, not torn down, so Redisplay brings them back with their listeners.
                item.Freeze();
            }
        }
        foreach (var item in _StackCurrentPanel)//当前界面栈内元素
        {
            if (isShow)
            {
                item.Redisplay();
            }
            else
            {
                item.Freeze();
            }
        }
    }


    private void PushUIPanel(string _uiType)
    {
        PanelBase panelBase = null;
        // A name missing from the loaded cache, or the panel already on top, leaves the stack as
        // it is.
        if (!_DicAllLoadedPanel.TryGetValue(_uiType, out panelBase) || (_StackCurrentPanel.Count > 0 && _StackCurrentPanel.Peek() == panelBase))
        {
            Debug.Log("当前面板不存在或已在栈顶=="+_uiType);
            return;
        }
        // The previous top is frozen rather than hidden, so it stays under the new panel until
        // PopUIPanel redisplays it.
        if (_StackCurrentPanel.Count > 0)
        {
            //冻结栈顶的界面
            PanelBase topPanel = _StackCurrentPanel.Peek();
            topPanel.Freeze();
        }
        Debug.Log("切换面板显示==="+panelBase.gameObject.name);
        panelBase.Show();
        //将当前界面入栈
        _StackCurrentPanel.Push(panelBase);

    }

    private void ShowUINormal(string strName)
    {
        PanelBase panelBase = null;
        // This check prevents a second Add on the same key, which would throw in
        // AddUIToCurrentDic.
        if(_DicCurrentPanel.TryGetValue(strName, out panelBase))
        {
            return;
        }
        AddUIToCurrentDic(strName);
      
    }
   

    private void AddUIToCurrentDic(string uiName)
    {
        PanelBase panelBase = null;
        // A name missing from the loaded cache adds nothing and shows nothing.
        if (_DicAllLoadedPanel.TryGetValue(uiName, out panelBase))
        {
            _DicCurrentPanel.Add(uiName, panelBase);
            Debug.Log("正常显示===面板=="+panelBase.gameObject.name);
            panelBase.Show();
        }
    }

    /// <summary>
    /// 从所有的加载过的面板里面取相应的面板数据
    /// </summary>
    /// <param name="panelName"></param>
    /// <returns></returns>
    private PanelBase LoadPanelFromAllDictionary(string panelName)
    {
        PanelBase panelBase = null;
        
        // On a miss the panel is loaded and cached by LoadPanelResource, so later calls return the
        // same instance only when panelName matches the asset's Name.
        if(!_DicAllLoadedPanel.TryGetValue(panelName,out panelBase))
        {
            //在所有加载的界面字典中没有，那么重新加载一遍
            _DicAllLoadedPanel.Remove(panelName);
            panelBase = LoadPanelResource(panelName);
            
        }
        return panelBase;
    }

    private PanelBase LoadPanelResource(string panelName)
    {
        // No asset data, or asset data without a Name, yields null, so callers skip showing.
        AssetData data=GameMgr.GetAssetData(panelName);
        if (data==null||data.Name==null)
        {
            Debug.Log("没有资源数据");
            return null;
        }
        GameObject panelObj = ResMgr.LoadPrefab(data.Path);
        PanelBase panelBase = null;
        if (panelObj != null)
        {
            panelObj.name = data.Name;//设置面板的名称
            panelObj.transform.SetParent(PanelRoot.transform);
            // Zeroing both offsets makes the RectTransform's edges sit on its anchors; the scale is
            // reset to one after reparenting.
            panelObj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            panelObj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            panelObj.transform.localScale = Vector3.one;
            panelBase = panelObj.GetComponent<PanelBase>();
            
            _CreatPanelToLayer(panelBase);
            // Loaded panels start inactive and appear only through the show paths.
            panelObj.SetActive(false);
            // Cached under data.Name, which later lookups must use; loading a second panel with
            // the same Name would make Add throw.
            _DicAllLoadedPanel.Add(panelObj.name,panelBase);
            return panelBase;
        }
        return null;
    }

    /// <summary>
    /// 设置每个面板的画布类型
    /// </summary>
    /// <param name="panelBase"></param>
    private void _CreatPanelToLayer(PanelBase panelBase)
    {
        // Each panel gets its own Canvas with overrideSorting, so its draw order follows its own
        // sortingOrder instead of the root's; a GraphicRaycaster is added with any new Canvas so
        // the panel still receives clicks.
        Canvas canvas = panelBase.transform.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas= panelBase.gameObject.AddComponent<Canvas>();
            panelBase.gameObject.AddComponent<GraphicRaycaster>();
        }
        canvas.overrideSorting = true;
         // The sort order is the numeric value of the panel's PanelCreatType, so panels with a
         // larger value draw on top.
         canvas.sortingOrder = Convert.ToInt32(panelBase.CurrPanelType._panelCreatType);
        
    }
}

/// <summary>
/// 窗体信息组合
/// </summary>
class PanelTypeInfo
{   
    /// <summary>
    /// Chooses which show and hide route PanelManager takes for the panel.
    /// </summary>
    public PanelShowType _panelShowType;

    /// <summary>
    /// Used as the panel canvas's sortingOrder; it stays Normal unless set.
    /// </summary>
    public PanelCreatType _panelCreatType = PanelCreatType.Normal;
   
}
