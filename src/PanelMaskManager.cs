/*
 * Shows and hides a full-screen mask image, taken from a child named UIMaskPanel, above other
 * panels. Awake stores the static Instance and the mask's Image and Canvas, so it must run before
 * any other method here. Opening makes the mask fully opaque, moves this panel last among its
 * siblings and gives the mask canvas its own sorting order from PanelCreatType.Mask. Hiding
 * deactivates the mask and sets its alpha back to the lower value.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


//面板遮挡管理类
public class PanelMaskManager : PanelBase
{
    public static PanelMaskManager Instance;
    GameObject panelMask;
    Image maskImg;
    Canvas maskCanvas;
    void Awake()
    {
        Instance = this;
        panelMask = transform.Find("UIMaskPanel").gameObject;
        maskImg = panelMask.GetComponent<Image>();
        maskCanvas = panelMask.GetComponent<Canvas>();
    }

    /// <summary>
    /// 显示模糊遮罩面板
    /// </summary>
    public void OpenGreyMaskPanel()
    {
        maskImg.color = new Color(0.18222222f, 0.18222222f, 0.18222222f, 1f);
        SetPanelMask(this.gameObject);
        Debug.Log("显示遮挡面板");
    }

    /// <summary>
    /// 隐藏面板遮罩
    /// </summary>
    public void HideGreyMaskPanel()
    {
        HideMaskPanel();
        maskImg.color = new Color(0.18222222f, 0.18222222f, 0.18222222f, 0.18222222f);
        Debug.Log("隐藏遮挡面板");

    }

    /// <summary>
    /// 设置面板与遮罩
    /// </summary>
    public void SetPanelMask(GameObject needMaskPanel)
    {
        transform.SetAsLastSibling();           //显示为最后一级
        panelMask.SetActive(true);

        maskCanvas.overrideSorting = true;
        maskCanvas.sortingOrder = Convert.ToInt32(PanelCreatType.Mask);
    }

    /// <summary>
    /// 隐藏面板遮罩
    /// </summary>
    public void HideMaskPanel()
    {
        if (panelMask.activeInHierarchy)
        {
            panelMask.SetActive(false);
        }

    }
}
