/*
 * Data the native app and the store's server send: the group, store and product payloads parsed
 * with JsonUtility, the picture reply, and the codes handed back to native.
 */
using System;

/// <summary>
/// 组全景数据(值为URL编码)
/// </summary>
[Serializable]
public class PanorGroupData
{
    public string panoramaTItle;
    public string panoramaAdress;
    public string panoramaDetaile;
    public string panoramaNoun;
    public PanorImageData[] panoramaImageArry;
}

/// <summary>
/// Keys in the payload carry the item's index (imageName0, ...), so PanoramaWithGroup fills these.
/// </summary>
[Serializable]
public class PanorImageData
{
    public string imageName;
    public string imageUrl;
    public string imageUrlSmall;
}

/// <summary>
/// 店铺全景数据
/// </summary>
[Serializable]
public class Store_Panorama_Data
{
    public Panorama_Data[] panorama;
    public Panoarrow_Data[] panoarrow;
}

[Serializable]
public class Panorama_Data
{
    public string panorama_id;
    public string store_id;
    public string name;
    public string sort_order;
    public string store_panorama_image;
    public Product_Point_Data[] product_panorama;
}

/// <summary>
/// 店铺内全景之间的箭头: from panorama_id_s to panorama_id_t
/// </summary>
[Serializable]
public class Panoarrow_Data
{
    public string panoarrow_id;
    public string store_id;
    public string panorama_id_s;
    public string panorama_id_t;
    public string x_position;
    public string y_position;
    public string z_position;
}

[Serializable]
public class Product_Point_Data
{
    public string product_id;
    public string x_position;
    public string y_position;
    public string z_position;
}

/// <summary>
/// 商品详情
/// </summary>
[Serializable]
public class Product_Detail_Data
{
    public string product_id;
    public string name;
    public string price;
    public string special;
    public string image;
}

/// <summary>
/// 原生下载图片的回复: the requested url and the local file, or "false".
/// </summary>
[Serializable]
public class RequestPic_Date
{
    public string key_url;
    public string result_url;
}

public class NativeResponseCode
{
    public const int INVALID_PARAM = 1;
}
