/*
 * Shows a product card on a panorama buoy. ShowProductsInfo activates the card, starts the
 * animator, picks a background and number from the index, formats the name and prices, and loads
 * the picture on a thread, keeping only the latest request's result. Clicking opens the native
 * product detail for the stored id. Disabling restores the placeholder picture, shows the store
 * points again and drops the pending image. isAnimatorFinish and AnimatorPlayProgress report the
 * zoomAppear state to callers waiting on the animation.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.IO;

public class ProductIntroInfoItem : PanelBase
{
    private Button IntroInfoBtn;
    private Image goodsPanelImg;
    private Text goodsNumTxt;
    private Image goodsImg;
    private Text goodsName;
    private Text goodsPriceSpecial;
    private Text goodsPriceOriginal;

    private Animator ani;
    private Button imageBtn;
    private string  product_id;
    /// <summary>
    /// Image URL of the picture being loaded; the load callback applies its result only while this
    /// still matches.
    /// </summary>
    private string  loadingImage;

    private void Awake()
    {
        Init();
        ani = GetComponent<Animator>();
    }

    private void OnDisable()
    {
        Singleton<PanorBtnManager>.Instance.ShowStorePoint();
        goodsImg.sprite = Resources.Load<Sprite>(GameMgr.GetAssetData("g_17").Path);
        // Clearing this makes any load still in flight for the old product drop its result.
        loadingImage = null;
        Util.ClearMemory();
    }

    /// <summary>
    /// 显示商品
    /// </summary>
    /// <param name="detail_data">商品详情</param>
    /// <param name="index">下标</param>
    public void ShowProductsInfo(Product_Detail_Data detail_data,int index)
    {
        gameObject.SetActive(true);
        PlayAnimator(true);

        // Null fields leave the previous values, so a reused card keeps the last non-null id, name
        // and price.
        if (detail_data.product_id!=null)
        {
            product_id = detail_data.product_id;
        }

        ChangeBuoyBG(index);
        ChangeBuoyNum(index);
        if (detail_data.name!=null)
        {
            goodsName.text = ShowGoodsName(detail_data.name);
        }
        if (detail_data.price!=null)
        {
            ShowPrice(detail_data.price,detail_data.special);
        }
        if (detail_data.image != null)
        {
            Debug.Log("ImagePath=="+ detail_data .image);
            string path = SceneManager.GetActiveScene().name + "/" + GameMgr.SubPictureName(detail_data.image);
            // Only the picture of the product shown now may land, not one asked for earlier.
            loadingImage = detail_data.image;
            GameMgr.ThreadLoadPicture(detail_data.image, path, (result, pic) =>
            {
                // Example: product A and then product B are shown before A's picture arrives; A's
                // callback compares A with B and is dropped.
                if (loadingImage == detail_data.image) LoadTextureCallBack(result, pic);
            });
        }


    }
    /// <summary>
    /// 是否可以点击按钮
    /// </summary>
    public void SetImageBtnClick(bool click)
    {
        imageBtn.enabled = click;
    }


    /// <summary>
    /// 是否开启动画,true为播放
    /// </summary>
    /// <param name="play"></param>
    public void PlayAnimator(bool play)
    {
        ani.SetBool("play", play);
    }


    /// <summary>
    /// 动画完成
    /// </summary>
    /// <returns></returns>
    public bool isAnimatorFinish()
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }
        AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(0);
        // A normalizedTime above 1 means the state has run past one full pass; an inactive object
        // always reports false.
        if (info.IsName("zoomAppear") && info.normalizedTime > 1.0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 动画播放进度
    /// </summary>
    /// <returns></returns>
    public float AnimatorPlayProgress()
    {
        if (!gameObject.activeInHierarchy)
        {
            return 0f;
        }
        AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(0);
        if (info.IsName("zoomAppear"))
        {
            // The value keeps growing past 1 once the state has run beyond one pass.
            return info.normalizedTime;
        }
        return 0f;
    }


    private void Init()
    {
        // The root's own Button opens the detail view; the picture's Button is a separate
        // component, toggled by SetImageBtnClick.
        IntroInfoBtn = transform.GetComponent<Button>();
        goodsPanelImg = transform.Find("GoodsPanel").GetComponent<Image>();
        goodsNumTxt = transform.Find("GoodsPanel/TextParent/NumText").GetComponent<Text>();
        goodsImg = transform.Find("GoodsPanel/ImageParent/GoodsImageBtn").GetComponent<Image>();
        goodsName = transform.Find("GoodsPanel/TextParent/GoodsName").GetComponent<Text>();
        goodsPriceSpecial = transform.Find("GoodsPanel/TextParent/Price/Special/GoodsPriceSpecial").GetComponent<Text>();
        goodsPriceOriginal = transform.Find("GoodsPanel/TextParent/Price/Original/GoodsPriceOriginal").GetComponent<Text>();
        imageBtn = transform.Find("GoodsPanel/ImageParent/GoodsImageBtn").GetComponent<Button>();
        RegisterButtonOnClick(IntroInfoBtn, IntroInfoBtnOnClick);
    }

    private void IntroInfoBtnOnClick()
    {
        // Without an id, the click only logs a warning.
        if (product_id != null)
        {
            Debug.Log("显示商品详情===请求信息商品ID==="+ product_id);
            AppManager.Ins.StoreShowNativeProductDetailInfo(product_id);
            PanoramaManager.Instance.IsClickPoint = false;
        }
        else
        {
            Debug.LogWarning("请求商品的ID=="+product_id);
        }
    }
    /// <summary>
    /// 改变购物标签数量
    /// </summary>
    /// <param name="index">下标</param>
    private void ChangeBuoyNum(int index)
    {        
        // The index is zero-based: 0 shows "01" and 9 shows "010".
        goodsNumTxt.text = "0" + (++index);
    }

    /// <summary>
    /// 改变购物标签背景
    /// </summary>
    /// <param name="index">下标</param>
    private void ChangeBuoyBG(int index)
    {
        // Indexes 0 to 3 map to buoy1 to buoy4. Larger indexes get a random 0 to 2, because the
        // int Range excludes its max, so they only reach buoy1 to buoy3. Example: index 2 loads
        // buoy3.
        if (index>3)
        {
            index = Random.Range(0,3);
            Debug.Log("随机下标===="+index);
        }
        AssetData ad = GameMgr.GetAssetData("buoy"+(++index));
        Debug.Log("加载背景: "+ad.Path);
        Sprite sp = Resources.Load<Sprite>(ad.Path);
        goodsPanelImg.sprite = sp;
    }

    /// <summary>
    /// 显示商品标题
    /// </summary>
    /// <param name="name">名称</param>
    private string ShowGoodsName(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            // Names of 27 or more characters keep their first 26 characters plus "...", so a
            // 30-character name becomes 29 characters.
            if (name.Length>=27)
            {
                return name.Substring(0, 26)+"...";//没有英文点，英文点不到三位数
            }
            else
            {
                return name;
            }
        }
        else
        {
            return name;
        }
    }

    /// <summary>
    /// 显示商品价格
    /// </summary>
    /// <param name="price">原价</param>
    /// <param name="special">现价</param>
    private void ShowPrice(string price,string special)
    {
        // A special of "false", empty or "0.00" means no discount: only the price shows, or 暂无 if
        // the price is "false". Otherwise the special is the main price, and the price shows as
        // the original unless it is "false". Example: price "99.00" with special "79.00" shows
        // 79.00, with 99.00 as the original.
        if ("false".Equals(special)|| string.IsNullOrEmpty(special) || "0.00".Equals(special))
        {
            goodsPriceOriginal.gameObject.SetActive(false);
            if ("false".Equals(price))
            {
                goodsPriceSpecial.text = "暂无";
            }
            else
            {
                goodsPriceSpecial.text = price;
            }
        }
        else
        {
            if ("false".Equals(price))
            {
                goodsPriceSpecial.text = special;
                goodsPriceOriginal.gameObject.SetActive(false);
            }
            else{
                goodsPriceSpecial.text = special;
                goodsPriceOriginal.text = price;
                goodsPriceOriginal.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 加载完成后回调
    /// </summary>
    /// <param name="result"></param>
    /// <param name="pic"></param>
    private void LoadTextureCallBack(string result,Texture2D pic)
    {
        if (pic!=null)
        {
            // Pivot (0,0) is the sprite's bottom-left corner; a null picture falls back to the
            // g_17 placeholder that OnDisable also uses.
            goodsImg.sprite = Sprite.Create(pic,new Rect(0,0,pic.width,pic.height),new Vector2(0,0));
        }
        else
        {
            Debug.Log("下载失败");
            Sprite sp = Resources.Load<Sprite>(GameMgr.GetAssetData("g_17").Path);
            goodsImg.sprite = sp;
        }
    }


}
