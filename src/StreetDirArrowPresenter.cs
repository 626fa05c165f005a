/*
 * Fades a group of street direction arrows in and out and keeps them turned with the panorama
 * camera. While the screen is pressed, the group fades in once per press cycle. After six seconds
 * without input it fades out a little each frame and stops taking clicks. Each LateUpdate turns
 * the parent to the camera's heading and counter-turns this object. Other code can show or hide
 * single arrows by their type number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StreetDirArrowPresenter : Base {

    private StreetDirArrowButton[] m_arrowbtn;
    private PanoramaManager panoraMgr;
    private Transform arrowRotateRoot;
    private CanvasGroup canvasGroup;

    private float timer;
    /// <summary>
    /// Fade-in uses alphaSpeed * 5 (40 per second) and fade-out uses alphaSpeed (8).
    /// </summary>
    private float alphaSpeed = 8;
    /// <summary>
    /// Seconds without input before the fade-out starts.
    /// </summary>
    private float maxtime = 6;

    //保证箭头同一周期只会出来一次
    private bool isGroupShow = true;


    private void Awake()
    {
        panoraMgr = facade.GetManager<PanoramaManager>();
        m_arrowbtn = transform.GetComponentsInChildren<StreetDirArrowButton>();
        canvasGroup = transform.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        //旋转根点为 panoramaUI
        arrowRotateRoot = transform.parent;
    }


    // Update is called once per frame
    void Update ()
    {

        // Input resets the idle timer. The fade-in coroutine starts only while isGroupShow is
        // true, and only the fade-out sets it again, so holding a touch doesn't start a coroutine
        // every frame.
        if (CheckScreenInput())
        {
            timer = 0;
            if (isGroupShow)
            {
                isGroupShow = false;
                StartCoroutine(IShowArrowsGroup());
            }
           
        }
        else
        {

            // Once the group is fully hidden, the idle timer stops counting.
            if (canvasGroup.alpha == 0)
            {
                return;
            }

            // TimeKeeping clamps the timer at maxtime, so after six idle seconds this branch runs
            // every frame until alpha reaches 0.
            if (TimeKeeping(maxtime))
            {
                isGroupShow = true;
                HideArrowGroupAlpha();
            }
        }

    }


    private void LateUpdate()
    {


        if (panoraMgr.PanorCamera != null)
        {
            RotateStreetArrow();
        }

    }


    /// <summary>
    /// &amp;&amp; binds tighter than ||, so input means a held left mouse button in the Windows
    /// editor, or exactly one touch on Android or iOS; two or more touches count as no input.
    /// </summary>
    private bool CheckScreenInput()
    { 
        //windows过滤鼠标滑动
        if (Input.GetMouseButton(0) && Application.platform == RuntimePlatform.WindowsEditor || (Input.touchCount == 1 && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)))
        {
            return true;
        }

        return false;
    }


    IEnumerator IShowArrowsGroup()
    {

        while (true)
        {

            yield return null;

            // Lerp only approaches 1, so alpha snaps to 1 at 0.99 and clicks are turned back on;
            // from 0 at 60 fps this takes about five frames.
            if (canvasGroup.alpha >= 0.99f)
            {
                canvasGroup.alpha = 1;

                if (!canvasGroup.blocksRaycasts)
                    canvasGroup.blocksRaycasts = true;

                yield break;

            }
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1, alphaSpeed * 5 * Time.deltaTime);
        }

    }

    public void HideArrowGroupAlpha()
    {

        // Clicks are blocked from the first fade-out frame, before the arrows are invisible.
        if (canvasGroup.blocksRaycasts)
            canvasGroup.blocksRaycasts = false;
        if (canvasGroup.alpha <= 0.05f)
        {
            canvasGroup.alpha = 0;
            return;
        }

        // At 60 fps about 13% of alpha goes each frame, so from 1 it takes about 21 frames to pass
        // 0.05 and snap to 0.
        canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0, alphaSpeed * Time.deltaTime);
    }

    private bool TimeKeeping(float keeptime)
    {
        timer += Time.deltaTime;
        if (timer >= keeptime)
        {
            timer = keeptime;
            return true;
        }
        return false;
    }


    /// <summary>
    /// Returns the first arrow whose ArrowType, as an int, equals type, or null. The list is
    /// gathered in Awake, and GetComponentsInChildren skips children that were inactive then.
    /// </summary>
    public StreetDirArrowButton GetArrowBtn(int type)
    {
        for (int i = 0; i < m_arrowbtn.Length; i++)
        {

            if ((int)m_arrowbtn[i].ArrowType == type)
            {
                return m_arrowbtn[i];
            }
        }

        return null;
    }


    public void ShowArrowBtn(int type)
    {
        StreetDirArrowButton arrowBtn = GetArrowBtn(type);
        if (arrowBtn == null)
        {
            return;
        }

        arrowBtn.gameObject.SetActive(true);
    }


    public void HideArrowBtn(int type)
    {

        StreetDirArrowButton arrowBtn = GetArrowBtn(type);
        if (arrowBtn == null)
        {
            return;
        }

        arrowBtn.gameObject.SetActive(false);

    }

    public void RotateStreetArrow()
    {
        //箭头组旋转
        float yAngle = CaculateRotateAngle(panoraMgr.PanorCamera.transform.forward);
        // The parent turns to the camera's heading while this object turns back by the same amount
        // and lies flat through the 90-degree x tilt.
        arrowRotateRoot.localEulerAngles = new Vector3(0, yAngle, 0);
        //动效自转
        transform.localRotation = Quaternion.Euler(new Vector3(0, -yAngle, 0)) * Quaternion.Euler(new Vector3(90, 0, 0));

    }


    private float CaculateRotateAngle(Vector3 camForward)
    {
        // Only the horizontal part of the forward vector counts. Vector3.Angle has no sign, so x
        // supplies it: looking along +x gives 90, along -x gives -90, and along -z gives -180.
        Vector3 newForward = new Vector3(camForward.x, 0, camForward.z);
        //和z轴的夹角
        float angle = Vector3.Angle(Vector3.forward, newForward);
        if (camForward.x > 0)
        {
            return angle;
        }
        else
        {
            return -angle;
        }
    }


}
