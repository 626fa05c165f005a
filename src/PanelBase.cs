/*
 * Base for UI panels with a show, freeze, redisplay and hide lifecycle, done by toggling the
 * GameObject and calling virtual hooks that subclasses override. Show and Hide pair listener
 * registration with removal, while Freeze and Redisplay only toggle visibility, so the hooks run
 * once per open and close. Pop-up and mask panels also ask PanelMaskManager to place or hide the
 * mask.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class PanelBase : View
{  
    PanelTypeInfo _currPanelType = new PanelTypeInfo();

    internal PanelTypeInfo CurrPanelType
    {
        get
        {
            return _currPanelType;
        }

        set
        {
            _currPanelType = value;
        }
    }

    public void RegisterButtonOnClick(Button button, UnityAction func)
    {
        button.onClick.AddListener(func);
        // LimitClickBtnTime is added only when absent, so registering several handlers on one
        // button does not stack the component.
        if (button.transform.GetComponent<LimitClickBtnTime>() == null)
        {
            button.gameObject.AddComponent<LimitClickBtnTime>();
        }
    }
    public virtual void OnInit()
    {

    }

    public virtual void OnClose()
    {

    }

    public virtual void OnAddListener()
    {

    }

    public virtual void OnRemoveLister()
    {

    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        OnAddListener();

        OnInit();

        if (CurrPanelType._panelCreatType == PanelCreatType.PopUp || CurrPanelType._panelCreatType == PanelCreatType.Mask)
        {
            PanelMaskManager.Instance.SetPanelMask(this.gameObject);
        }
    }

    public void Freeze()
    {
        this.gameObject.SetActive(false);


        if (CurrPanelType._panelCreatType == PanelCreatType.PopUp || CurrPanelType._panelCreatType == PanelCreatType.Mask)
        {
            PanelMaskManager.Instance.HideMaskPanel();
        }
    }

    public void Redisplay()
    {
        this.gameObject.SetActive(true);
        if (CurrPanelType._panelCreatType == PanelCreatType.PopUp || CurrPanelType._panelCreatType == PanelCreatType.Mask)
        {
            PanelMaskManager.Instance.SetPanelMask(this.gameObject);
        }
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        OnClose();

        OnRemoveLister();

        if (CurrPanelType._panelCreatType == PanelCreatType.PopUp || CurrPanelType._panelCreatType == PanelCreatType.Mask)
        {
            PanelMaskManager.Instance.HideMaskPanel();
        }
    }

    public void DORectMove(RectTransform rect, Vector2 to, float duration)
    {
        // The getter and setter read and write anchoredPosition on each tween step, moving the
        // rect to the target over the given seconds; the tween is not kept, so it cannot be killed
        // here.
        DOTween.To(() => rect.anchoredPosition, (v) => rect.anchoredPosition = v, to, duration);
    }
}
