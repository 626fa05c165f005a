using UnityEngine;
/// <summary>
/// Popup spinner that rotates every frame and shrinks in landscape.
/// </summary>
public class LoadWaitPanel : PanelBase
{
    //进度条相关变量
    private Transform loadpanelImage;

    /// <summary>
    /// 判定是否缩小
    /// </summary>
    private bool isScale = true;

    void Awake()
    {
        CurrPanelType._panelCreatType = PanelCreatType.PopUp;
        loadpanelImage = transform.Find("LoadWaitImage");
    }
    void Update()
    {
        AdjustScale();
        // Speed is 3 degrees per frame, so it turns faster at higher frame rates.
        loadpanelImage.Rotate(-transform.forward, 3);
    }

    private void AdjustScale()
    {
        // Scales once per switch to landscape, e.g. 1920x1080 gives 0.5625; portrait re-arms the
        // flag and restores full size.
        if (Screen.width > Screen.height)
        {
            if (isScale)
            {
                float tempScale = Screen.height * 1.0f / Screen.width;
                loadpanelImage.localScale = Vector3.one * tempScale;
                isScale = false;
            }
        }
        else if (!isScale)
        {
            isScale = true;
            loadpanelImage.localScale = Vector3.one;
        }
    }

}
