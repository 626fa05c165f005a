/*
 * Screen marker for a store. It hooks its button to ScreenPointBtnOnClick, shows the store name
 * from its data and pulses its image until it is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StorePointCtrl : ScreenPointBase
{
    private Button StorePointBtn;
    private Text StoreNameTxt;
    private Transform StorePointImg;
    private Tweener pointTweener;


    /// <summary>
    /// 获取所需组件
    /// </summary>
    public override void OnAwake()
    {
        StorePointBtn = GetComponent<Button>();
        StoreNameTxt = transform.Find("StorePointTxtBG/StorePointTxt").GetComponent<Text>();
        StorePointImg = transform.Find("PointImage");


        RegisterButtonOnClick(StorePointBtn, ScreenPointBtnOnClick);
        PointScaleAnime();
    }


    // Use this for initialization
    void Start()
    {
        SetPointTxt();
    }

    /// <summary>
    /// 设置点击体的文字内容
    /// </summary>
    private void SetPointTxt()
    {
        // The cast throws if data holds a type other than StorePointInfo; with no data, the label
        // keeps its prefab text.
        if (data != null)
        {
            StorePointInfo si = (StorePointInfo)data;
            // Two spaces on each side pad the name inside its background.
            string content = "  " + si.store_name+"  ";
            StoreNameTxt.text = content;
        }
    }


    /// <summary>
    /// 操作点击体放大,缩小
    /// </summary>
    private void PointScaleAnime()
    {
        // Pulses to 0.8 scale over 0.8 seconds and back, forever; it stays alive between loops so
        // OnDestroy can kill it.
        pointTweener = StorePointImg.DOScale(Vector3.one * 0.8f, 0.8f).SetAutoKill(false).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        pointTweener.Play();
    }

    private void OnDestroy()
    {
        pointTweener.Kill();
    }


}
