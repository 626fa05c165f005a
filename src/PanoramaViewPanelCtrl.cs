/*
 * Handles the panorama view screen's buttons. Back runs StupUndoManager's undo, the gyro button
 * toggles gyro mode on PanoramaManager's camera and relabels itself, and the in-store button opens
 * the store for the current panorama. ShowInStoreBtn and ShowGyroBtn let other code show or hide
 * these buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanoramaViewPanelCtrl : PanelBase
{
    private Button m_viewBackBtn;

    private Button usedGyroBtn;

    private Button inStoreBtn;
    private Text usedGyroTxt;

    private PanoramaManager panoraMgr;

    private void Awake()
    {
        m_viewBackBtn = transform.Find("ViewBackBtn").GetComponent<Button>();
        usedGyroBtn = transform.Find("UsedGyroBtn").GetComponent<Button>();
        inStoreBtn = transform.Find("InStoreBtn").GetComponent<Button>();
        usedGyroTxt = transform.Find("UsedGyroBtn/UsedGyroTxt").GetComponent<Text>();
        RegisterButtonOnClick(m_viewBackBtn, ViewBackBtnOnClick);
        RegisterButtonOnClick(usedGyroBtn, UsedGyroBtnOnClick);
        RegisterButtonOnClick(inStoreBtn, InStoreBtnOnClick);
        // The manager is fetched once here and used by every handler.
        panoraMgr = facade.GetManager<PanoramaManager>();
        ShowInStoreBtn(false);
    }

    public override void OnInit()
    {
        this.gameObject.SetActive(false);
        inStoreBtn.gameObject.SetActive(false);
        usedGyroTxt.text = "开启";
        // Resetting the label and closing gyro together keeps the text matched to the mode.
        panoraMgr.PanorCamera.CloseGyroMode();
    }

    /// <summary>
    /// 设置陀螺仪按钮显示文字
    /// </summary>
    /// <param name="txt"></param>
    public void SetGyroBtnTxt(string txt)
    {
        if (usedGyroTxt == null)
        {
            return;
        }
        usedGyroTxt.text = txt;
    }

    /// <summary>
    /// 显示或隐藏进店按钮
    /// </summary>
    /// <param name="isOpen"></param>
	public void ShowInStoreBtn(bool isOpen)
	{
		// Showing the store button also shows the gyro button and moves it to y -90. Hiding only
		// hides the store button and moves the gyro button to y 1.7, leaving the gyro button's
		// visibility as it was.
		if (isOpen) {
            Debug.Log("显示按钮===");
			inStoreBtn.gameObject.SetActive (true);
            usedGyroBtn.gameObject .SetActive(true);
            usedGyroBtn.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -90, 0);
		}
		else
		{
            inStoreBtn.gameObject.SetActive (false);
            Debug.Log("隐藏按钮===");
            usedGyroBtn.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1.7f, 0);
            
		}
	}


    /// <summary>
    /// 显示开启陀螺仪按钮
    /// </summary>
    /// <param name="isOpen"></param>
    /// <param name="btntxt">按钮文字</param>
	public void ShowGyroBtn(bool isOpen, string btntxt)
	{
        // SetActive is called only when the state actually differs.
        if (usedGyroBtn.gameObject.activeSelf != isOpen)
        {
            usedGyroBtn.gameObject.SetActive(isOpen);
        }

        SetGyroBtnTxt(btntxt);
	}


    /// <summary>
    /// 点击返回按钮
    /// </summary>
    private void ViewBackBtnOnClick()
	{

        Debug.Log("点击返回");

        Singleton<StupUndoManager>.Instance.StupUndo();
    }

    /// <summary>
    /// 进店按钮，现在统一的进店走的本地方法
    /// </summary>
    private void InStoreBtnOnClick()
    {
        Debug.Log("点击进店");

        // The cast throws InvalidCastException unless the current panorama is a PanoramaWithStore.
        PanoramaWithStore panoramaWithStore = (PanoramaWithStore)panoraMgr.currPanorama;
        AppManager.Ins.GotoStoreActivity(panoramaWithStore.GetCurrStoreId());
    }

    public void UsedGyroBtnOnClick()
	{
        Debug.Log("UsedGyro=========");
		if (panoraMgr.PanorCamera.IsGyroOpen()) 
		{
			Debug.Log ("关闭陀螺仪==");
            panoraMgr.PanorCamera.CloseGyroMode();
            usedGyroTxt.text = "开启";

        }
		else {
			Debug.Log ("开启陀螺仪====");
            // The label changes to 关闭 only when OpenGyroMode invokes this callback.
            panoraMgr.PanorCamera.OpenGyroMode(()=> {
                usedGyroTxt.text = "关闭";
            });
            
        }
	}

    /// <summary>
    /// 退出VR模式
    /// </summary>
    void ExitVRModeBtnOnClick()
	{
        Debug.Log("Exit VR======");

        panoraMgr.PanorCamera.CloseGyroMode();
    }

}
