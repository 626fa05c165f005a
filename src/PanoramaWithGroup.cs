/*
 * Shows a group of panoramas from a JSON payload. The payload is parsed and percent-decoded, one
 * thumbnail switch item is built per image, the first image is selected, and the title, address,
 * description and layout text go to the switch panel. Image loading itself goes through the switch
 * panel's SwitchPanorama. When the load succeeds, only the camera is reset.
 */
using UnityEngine;
using LitJson;

public class PanoramaWithGroup : ShowPanoramaBase,IPanoramaData
{
    /// <summary>
    /// 展示
    /// </summary>
    /// <param name="panordata"></param>
    public override void ShowPanorama(object panordata) {
        base.ShowPanorama(panordata);
        DataType = PanorDataType.Group;
        PanorGroupData data;
        try
        {
            // Any parse failure, including a null payload or malformed JSON, sends the app back to
            // native, and no thumbnails are built.
            data = (PanorGroupData)ParsePanoraData(panordata.ToString());
        }
        catch (System.Exception e) {
            Debug.Log(e);
            AppManager.Ins.ErrorBackToNative("解析数据错误!",2);
            return;
        }
        Debug.Log("数据长度======" + data.panoramaImageArry.Length);
        CreatSwitchItem(data);
        ShowPanoraInfo(data);
    }

    public override void Enter()
    {
        // Entering this state shows the gyro button labelled "开启", hides the store button, turns
        // off gyro-on-play and opens the thumbnail panel.
        viewPanelCtrl.ShowGyroBtn(true,"开启");
        viewPanelCtrl.ShowInStoreBtn(false);
        panoraMgr.UsedGyroOnPlay = false;
        panoraMgr.OpenThumbnailPanel();
    }

    /// <summary>
    /// 创建全景图切换按钮
    /// </summary>
    /// <param name="panorGroup"></param>
    private void CreatSwitchItem(PanorGroupData panorGroup) {
        // Thumbnails and arrow points are hidden before the new items are added.
        panoraMgr.HideThumbSwitch();
        for (int i = 0; i < panorGroup.panoramaImageArry.Length; i++) {
            SwitchItem item = new SwitchItem();
            item.name = panorGroup.panoramaImageArry[i].imageName;
            item.picUrl = panorGroup.panoramaImageArry[i].imageUrlSmall;
            item.itemData = panorGroup.panoramaImageArry[i];
            item.itemFunc = PanoraThumbOnClick;
            panoraMgr.SwitchPanelCtrl.AddPanoraThumb(item);
            // Once the last thumbnail is added, the first image is selected, so it loads only
            // after every item exists. An empty image array adds nothing and selects nothing.
            if ((i + 1) == panorGroup.panoramaImageArry.Length) {
                PanoraThumbOnClick(panorGroup.panoramaImageArry[0]);
            }
        }
    }
    /// <summary>
    /// 小图点击切换
    /// </summary>
    /// <param name="data"></param>
    private void PanoraThumbOnClick(object data) {
        PanorImageData panorImageData = (PanorImageData)data;
        Debug.Log("item 点击回调====" + panorImageData.imageName);
        // The full image URL is used here, while the thumbnail itself shows imageUrlSmall.
        panoraMgr.SwitchPanelCtrl.SwitchPanorama(panorImageData.imageName,panorImageData.imageUrl);
    }

    public override void OnPanorLoadDownCallBack(bool result)
    {
        if (result == false) {
            return;
        }
        // The camera is reset only on success; on failure nothing happens here.
        PanorCameraControl.Instance.InitialCamera();
    }
    /// <summary>
    /// 解析文本信息
    /// </summary>
    /// <param name="panorGroup"></param>
    private void ShowPanoraInfo(PanorGroupData panorGroup) {
        // Each field is appended only when it is non-null and non-empty, with a four-space indent.
        // The first three end in a newline; the layout line does not.
        string panorInfo = string.Empty;
        if (panorGroup.panoramaTItle != null && !panorGroup.panoramaTItle.Equals(string.Empty))
        {
            panorInfo += "    标题: " + panorGroup.panoramaTItle + "\n";
        }
        if (panorGroup.panoramaAdress != null && !panorGroup.panoramaAdress.Equals(string.Empty))
        {
            panorInfo += "    地址: " + panorGroup.panoramaAdress + "\n";
        }
        if (panorGroup.panoramaDetaile != null && !panorGroup.panoramaDetaile.Equals(string.Empty))
        {
            panorInfo += "    描述: " + panorGroup.panoramaDetaile + "\n";
        }
        if (panorGroup.panoramaNoun != null && !panorGroup.panoramaNoun.Equals(string.Empty))
        {
            panorInfo += "    户型: " + panorGroup.panoramaNoun;
        }
        //转载文本信息
        panoraMgr.SwitchPanelCtrl.ShowPanoramaInfo(panorInfo);
    }

    public object ParsePanoraData(string data)
    {
        //解析
        //因为unity不能转换中文需要用www.UnescapeURL 中文解码
        PanorGroupData db = JsonUtility.FromJson<PanorGroupData>(data);
        db.panoramaTItle = WWW.UnEscapeURL(db.panoramaTItle);
        db.panoramaAdress = WWW.UnEscapeURL(db.panoramaAdress);
        db.panoramaDetaile = WWW.UnEscapeURL(db.panoramaDetaile);
        db.panoramaNoun = WWW.UnEscapeURL(db.panoramaNoun);
        // Image fields are read again with LitJson, because their keys carry the element index.
        // For image 2 the keys are "imageName2", "imageUrl2" and "imageUrlSmall2", and each value
        // passes through UnEscapePanoraData.
        JsonData jo = JsonMapper.ToObject(data);
        for (int i = 0; i < db.panoramaImageArry.Length; i++)
        {
            JsonData tempJo = jo["panoramaImageArry"][i];
            PanorImageData imgData = db.panoramaImageArry[i];
            imgData.imageName = UnEscapePanoraData(tempJo, "imageName" + i);
            imgData.imageUrl = UnEscapePanoraData(tempJo, "imageUrl" + i);
            imgData.imageUrlSmall = UnEscapePanoraData(tempJo, "imageUrlSmall" + i);
        }
        return db;
    }
}
