/*
 * Animated info panel for a product point. InitDetailInfoPanel places the panel beside the marker
 * by screen quarter, shows it and starts ShowInfoPanel, which draws the connecting line and fills
 * the product item partway through. OnDisable restores the start state so the next show plays from
 * scratch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProductShowInfoPanelCtrl : PanelBase
{

    private Image infoLineImage;
    private ProductIntroInfoItem productItem;
    private RectTransform goodsPanel;
    private Image goodsBtnImage;

    private Sprite goodsDefultSprite;


    private void Awake()
    {
        infoLineImage = transform.Find("ShowInfoLine/ShowInfoLineImage").GetComponent<Image>();
        productItem = transform.Find("ProductIntroInfoItem").GetComponent<ProductIntroInfoItem>();
        goodsPanel = productItem.transform.Find("GoodsPanel").GetComponent<RectTransform>();
        goodsBtnImage = goodsPanel.transform.Find("ImageParent/GoodsImageBtn").GetComponent<Image>();
        // The default sprite is kept so OnDisable can tell whether the button image was swapped
        // and put it back.
        goodsDefultSprite = Resources.Load<Sprite>(GameMgr.GetAssetData("g_17").Path);
    }



    public void InitDetailInfoPanel(Product_Detail_Data detail_data, PointDirection pointDir)
    {
        transform.localScale = Vector3.one;
        // Offsets are half the goods panel plus fixed margins, mirrored by quarter: a left marker
        // puts the panel at +x and a top marker puts it at -y. A 400x300 panel at LeftUp gives
        // (170, -173); None keeps the last position.
        switch (pointDir)
        {
            case PointDirection.None:
                break;
            case PointDirection.LeftUp:

                transform.localPosition = new Vector3(goodsPanel.rect.width * 0.5f - 30, -goodsPanel.rect.height * 0.5f - 23, 0);

                break;
            case PointDirection.LeftDown:

                transform.localPosition = new Vector3(goodsPanel.rect.width * 0.5f - 30, goodsPanel.rect.height * 0.5f + 20, 0);

                break;
            case PointDirection.RightUp:

                transform.localPosition = new Vector3(-goodsPanel.rect.width * 0.5f + 30, -goodsPanel.rect.height * 0.5f - 23, 0);

                break;
            case PointDirection.RightDown:

                transform.localPosition = new Vector3(-goodsPanel.rect.width * 0.5f + 30, goodsPanel.rect.height * 0.5f + 20, 0);

                break;
            default:
                break;
        }
  
        // The object must be active before StartCoroutine, because Unity won't run coroutines on
        // inactive objects.
        gameObject.SetActive(true);
        StartCoroutine(ShowInfoPanel(detail_data));

    }


    private void OnDisable()
    {
        //恢复初始默认图片按钮
        //如果当前图片换过,恢复默认图片
        if (goodsBtnImage.sprite != goodsDefultSprite)
        {
            goodsBtnImage.sprite = goodsDefultSprite;
            Debug.Log("change sprite to default");
        }
        
        Debug.Log("HIde Product InfoPanel===");
        infoLineImage.fillAmount = 0;
        productItem.transform.localScale = Vector3.zero;
        productItem.gameObject.SetActive(false);
    }


    /// <summary>
    /// 显示商品信息内容
    /// </summary>
    IEnumerator ShowInfoPanel(Product_Detail_Data datas)
    {
        bool isShowGoodPanel = true;
        // The fill grows by 0.1 per frame, so the line takes about ten frames, and the item is
        // filled once, at about 0.7.
        while (infoLineImage.fillAmount < 1)
        {
            infoLineImage.fillAmount += 0.1f;
            yield return null;

            if (infoLineImage.fillAmount >= 0.7f && isShowGoodPanel)
            {
                productItem.ShowProductsInfo(datas, 0);
                isShowGoodPanel = false;
            }
        }

        yield return new WaitForEndOfFrame();

        productItem.SetImageBtnClick(false);
    }
}
