/*
 * A 3D anchor that shows or hides its paired screen hotspot each frame, depending on whether the
 * anchor is in front of the main camera and near its viewport. With no hotspot assigned, it does
 * nothing.
 */
using UnityEngine;

public class SpacePointBase : Base
{
    public ScreenPointBase m_CurrScreenPointBase { set; get; }

    // Update is called once per frame
    void Update()
    {
        if (m_CurrScreenPointBase != null) {
            if (IsInView(this.transform.position))
            {
                //视野内动作
                OnObjectVisible();
            }
            else
            {
                //不在视野范围内
                OnObjectInVisible();
            }
        }
    }

    /// <summary>
    /// 判定空间点是否在摄像机的前方
    /// </summary>
    /// <param name="worldPos"></param>
    /// <returns></returns>
    public bool IsInView(Vector3 worldPos)
    {
        Transform cameraTransform = Camera.main.transform;
        Vector2 viewPos = Camera.main.WorldToViewportPoint(worldPos);
        Vector3 dir = (worldPos - cameraTransform.position).normalized;
        // A positive dot product means the point is in front of the camera. This is needed because
        // points behind it also project into viewport range.
        float dot = Vector3.Dot(cameraTransform.forward, dir);
        // The margins let points slightly off screen stay active: x from -0.3 to 1.3 and y from
        // -0.2 to 1.2. For example, x at 1.25 counts as in view, while 1.35 does not.
        if (dot > 0 && viewPos.x >= -0.3f && viewPos.x <= 1.3f && viewPos.y >= -0.2f && viewPos.y <= 1.2f)
            return true;
        else
            return false;
    }

    /// <summary>
    /// 在摄像机视野范围之内执行的操作
    /// </summary>
    private void OnObjectVisible() {
      
        // A point is reactivated only if IsPointShow allows it. Hiding below ignores that flag.
        if (m_CurrScreenPointBase.gameObject.activeSelf == false && m_CurrScreenPointBase.IsPointShow)
        {
            m_CurrScreenPointBase.gameObject.SetActive(true);
            if (m_CurrScreenPointBase.isInScreen == false) {
                m_CurrScreenPointBase.isInScreen = true;
            }
        }
    }

    /// <summary>
    /// 在摄像机视野范围外执行操作
    /// </summary>
    private void OnObjectInVisible() {
       
        if (m_CurrScreenPointBase.gameObject.activeSelf == true ) { 
            m_CurrScreenPointBase.gameObject.SetActive(false);
            if (m_CurrScreenPointBase.isInScreen == true)
            {
                m_CurrScreenPointBase.isInScreen = false;
            }
         }
    }

    private void OnDestroy()
    {
        // The paired screen hotspot goes with its anchor.
        if (m_CurrScreenPointBase != null)
        {
            Destroy(m_CurrScreenPointBase.gameObject);
        }
    }
}
