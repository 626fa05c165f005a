using UnityEngine.UI;

/// <summary>
/// Asks before downloading resources over the mobile network; confirming lets
/// ResourceUpdateManager go on.
/// </summary>
public class HintMobileNetPanelCtrl : PanelBase
{
    private Button confirmBtn;

    void Awake()
    {
        CurrPanelType._panelCreatType = PanelCreatType.PopUp;
        confirmBtn = transform.Find("ConfirmBtn").GetComponent<Button>();
        RegisterButtonOnClick(confirmBtn, ConfirmBtnOnClick);
    }

    private void ConfirmBtnOnClick()
    {
        UpdateMgr.IsCanUpdateAsset = true;
        PanelMgr.HideOrReturnPanel(GameCommonConst.HintMobileNetPanel);
    }
}
