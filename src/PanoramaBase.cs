using UnityEngine;

/// <summary>
/// 全景场景背景基类
/// </summary>
public class PanoramaBase
{
    /// <summary>
    /// Holds the sphere object created by Creat; PanoramaManager reads it right after Creat to set
    /// the world button root, so Creat must assign it.
    /// </summary>
    public GameObject Panorama { get; set; }
    public Transform RootScreenPoint { get; set; }

    public virtual void Creat() {

    }
    /// <summary>
    /// 更改背景图
    /// </summary>
    public virtual void ChangePanorama(Texture2D tex) {
    }

    /// <summary>
    /// 清理内存
    /// </summary>
    public virtual void ClearRenderTexture() {
    }

    public virtual void Clear() {

    }
}
