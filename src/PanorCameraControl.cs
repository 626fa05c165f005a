/*
 * The panorama camera (inside the PanorCameraParent prefab, which holds its tuning values): drag
 * turns it within the vertical limits, pinch or wheel zooms the field of view between zoomMin and
 * zoomMax, it turns by itself while PanoramaManager.IsAutoRotate is set and nobody turns it,
 * follows the gyroscope while that is open, and does not turn while the pointer is over UI.
 */
using System;
using System.Collections;
using UnityEngine;

public class PanorCameraControl : CameraBase
{
    public static PanorCameraControl Instance;

    private Camera m_camera;
    private float m_defaultFieldOfView;
    private bool isPlayAnime = false;

    void Awake()
    {
        Instance = this;
        m_camera = GetComponent<Camera>();
        m_defaultFieldOfView = m_camera.fieldOfView;
        InitGyro();
        InitialCamera();
    }

    /// <summary>
    /// 初始化相机: straight ahead, default field of view.
    /// </summary>
    public void InitialCamera()
    {
        isPlayAnime = false;
        IsCanRotateOnUI = true;
        AngleX = 0;
        AngleY = 0;
        transform.localRotation = Quaternion.identity;
        m_camera.fieldOfView = m_defaultFieldOfView;
        CaculateScreenRate();
    }

    public void LimitCameraVerAngle(float min, float max)
    {
        Y_MinLimit = min;
        Y_MaxLimit = max;
    }

    public void SetCameraAngle(Vector3 angle)
    {
        AngleY = angle.x > 180 ? angle.x - 360 : angle.x;
        AngleX = angle.y;
        transform.localRotation = Quaternion.Euler(AngleY, AngleX, 0);
    }

    /// <summary>
    /// The callback runs only when the gyroscope opens.
    /// </summary>
    public void OpenGyroMode(Action callback)
    {
        if (OpenGyroscope())
        {
            cacu = false;
            if (callback != null) callback();
        }
    }

    /// <summary>
    /// Touch rotation carries on from where the gyroscope left the view.
    /// </summary>
    public void CloseGyroMode()
    {
        if (IsGyroOpen())
        {
            CloseGyroscope();
            SetCameraAngle(transform.localEulerAngles);
        }
    }

    /// <summary>
    /// 相机下落动画: looks down from above to the horizon, then calls back; without the animation
    /// the callback runs at once.
    /// </summary>
    public void PlayCameraGoDownAnime(Action callback)
    {
        if (!PanoramaManager.Instance.IsUsedCameraAnime)
        {
            callback();
            return;
        }
        StartCoroutine(ICameraGoDown(callback));
    }

    IEnumerator ICameraGoDown(Action callback)
    {
        const float animeTime = 1.0f;
        isPlayAnime = true;
        float time = 0;
        while (time < animeTime)
        {
            time += Time.deltaTime;
            AngleY = Mathf.Lerp(90, 0, time / animeTime);
            transform.localRotation = Quaternion.Euler(AngleY, AngleX, 0);
            yield return null;
        }
        isPlayAnime = false;
        callback();
    }

    void Update()
    {
        if (isPlayAnime)
        {
            return;
        }
        if (IsGyroOpen())
        {
            GyroVector(transform, transform.eulerAngles);
            return;
        }
        int type = 0;
        if (IsCanRotateOnUI && !GameLogicManager.Ins.IsTouchOnUI())
        {
            type = GetRotateDate();
        }
        if (type == 0 && PanoramaManager.Instance.IsAutoRotate)
        {
            AngleX += AutoRotateSpeed * Time.deltaTime;
        }
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(AngleY, AngleX, 0), Daming * Time.deltaTime);
    }

    void OnGUI()
    {
        Zoom(ZoomIn, ZoomOut);
    }

    void ZoomIn()
    {
        m_camera.fieldOfView = Mathf.Max(zoomMin, m_camera.fieldOfView - zoomSpeed);
    }

    void ZoomOut()
    {
        m_camera.fieldOfView = Mathf.Min(zoomMax, m_camera.fieldOfView + zoomSpeed);
    }
}
