/*
 * One selectable thumbnail in a switch list. InitSwitchItem stores a SwitchItem, sets its caption
 * and hides the item; when a picture URL is given, it starts a load. The load callback shows the
 * item with the picture, or with a default sprite on error, so an item without a URL stays hidden.
 * A click passes itemData to itemFunc, and SelfeSelectStatu tints the background.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 切换街景属性
/// </summary>
public class SwitchItem
{
    public string name;
    public string picUrl;
    public object itemData;
    public System.Action<object> itemFunc;
}

/// <summary>
/// 呈现图片
/// </summary>
public class SwitchImageItem : PanelBase
{
    private Button ItemBtn;
    private Image ItemImage;
    private Image panoramaImage;
    private Text panoramaTxt;

    private SwitchItem item;

    void Awake()
    {
        ItemBtn = GetComponent<Button>();
        ItemImage = GetComponent<Image>();
        panoramaImage = transform.Find("PanoramaImage").GetComponent<Image>();
        panoramaTxt = transform.Find("PanoramaTxtIBG/PanoramaTxt").GetComponent<Text>();

        RegisterButtonOnClick(ItemBtn,SwitchItemBtnOnClick);
    }

    public void InitSwitchItem(SwitchItem switchItem)
    {
        gameObject.SetActive(false);
        item = switchItem;
        panoramaTxt.text = item.name;
     
        if (item.picUrl != null)
        {
            // The cache path joins the active scene name and an MD5 of the name
            // GameMgr.SubPictureName takes from the URL, so each scene caches under its own
            // prefix.
            string filePath = SceneManager.GetActiveScene().name + "/" + Util.md5(GameMgr.SubPictureName(item.picUrl));
            GameMgr.ThreadLoadPicture(item.picUrl, filePath, HttpGetPictureCallBack);
        }
    }

    public void SwitchItemBtnOnClick()
    {
        if (item.itemFunc != null)
        {
            item.itemFunc(item.itemData);
        }
    }
    
    /// <summary>
    /// 单独设置选中时候的状态
    /// </summary>
    public void SelfeSelectStatu(bool isSelect)
    {
        if (isSelect)
        {
            Debug.Log("选中状态==");
            // Selected is a blue tint at about 62% alpha, and unselected is white at about 73%.
            ItemImage.color = new Color(0 / 255f, 160f / 255f, 240f / 255f,158f/255f);
        }
        else
        {
            Debug.Log("不选中状态===");
            ItemImage.color = new Color(1,1,1,186f/255f);
        }
    }

    /// <summary>
    /// 设置下载完毕的图片
    /// </summary>
    private void HttpGetPictureCallBack(string request,Texture2D texture)
    {
        gameObject.SetActive(true);

        // Either of these status strings, or a missing texture, counts as failure.
        if (request == "request_error" || request == "requet_over_time" || texture == null)
        {
            Sprite defultSprite = Resources.Load<Sprite>(GameMgr.GetAssetData("g_17").Path);
            panoramaImage.sprite = defultSprite;
            Debug.Log("下载失败,显示默认图片");
            return;
        }

        Debug.Log("图片请求完毕,更换图片" + panoramaImage);
        if (panoramaImage.sprite != null)
        {
            // The downloaded picture replaces the sprite only when one is already set, and
            // Vector2.zero puts the pivot at the bottom-left corner.
            panoramaImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
           
        }
        texture = null;
    }


    private void OnDestroy()
    {
        panoramaImage.sprite = null;
    }
}
