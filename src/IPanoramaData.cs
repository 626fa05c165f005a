using UnityEngine;
/// <summary>
/// 全景解析数据
/// </summary>
public interface IPanoramaData
{
    /// <summary>
    /// Turns a panorama payload string into the object the viewer uses.
    /// </summary>
    object ParsePanoraData(string data);
}
