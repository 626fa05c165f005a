/*
 * Shows a panorama from a local file path loaded through the manager; entering it turns off camera
 * animation and auto rotation.
 */
using UnityEngine;

public class PanoramaWithPath : ShowPanoramaBase
{
    public override void ShowPanorama(object panordata) {
        base.ShowPanorama(panordata);
        DataType = PanorDataType.Path;
        panoraMgr.ShowLocalPanorama(panordata.ToString());
    }

    public override void Enter()
    {
        Debug.Log("Enter");
        panoraMgr.IsUsedCameraAnime = false;
        panoraMgr.IsAutoRotate = false;
        viewPanelCtrl.SetGyroBtnTxt("开启");
    }
}
