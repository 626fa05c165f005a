/*
 * Product view panel. Awake finds the back button and the reload overlay, hides the overlay and
 * wires both buttons. Back pops the shared undo stack. Reload raises ReLoadBtnFunc for its
 * subscribers. OpenReLoadPanel lets callers show or hide the overlay.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 展示商品界面
/// </summary>
public class ShowProductPanel :PanelBase {
    private Button backBtn;
    private GameObject reloadpanel;
    private Button reloadBtn;

    public event Action ReLoadBtnFunc;
	
	void Awake()
    {
        backBtn = transform.Find("BackBtn").GetComponent<Button>();
        reloadpanel = transform.Find("ReLoadProduct").gameObject;
        // This call must come after the reloadpanel lookup, because OpenReLoadPanel reads that
        // field; the button is still found while the overlay is inactive.
        OpenReLoadPanel(false);
        reloadBtn = reloadpanel.transform.Find("ReLoadBtn").GetComponent<Button>();
        RegisterButtonOnClick(backBtn, BackBtnOnClick);
        RegisterButtonOnClick(reloadBtn, ReLoadBtnOnClick);
    }
   
    private void BackBtnOnClick()
    {
        Singleton<StupUndoManager>.Instance.StupUndo();
    }

    private void ReLoadBtnOnClick()
    {
        if (ReLoadBtnFunc != null)
        {
            ReLoadBtnFunc();
        }
    }

    /// <summary>
    /// 打开刷新界面的提示
    /// </summary>
    /// <param name="isOpen">Is open.</param>
    public void OpenReLoadPanel(bool isOpen)
    {
        if (reloadpanel.activeSelf != isOpen)
        {
            reloadpanel.SetActive(isOpen);
        }
     
    }
}
