/*
 * Scrolls a horizontal list of SwitchImageItem thumbnails so a named item comes into view.
 * ClearAndSetScrollImageSelect finds the child by object name, stops any running move and starts
 * MoveContent. MoveContent scales the layout sizes from a 720-wide reference, picks a target x
 * that centres the item or lines up an end of the list, then slides there. The latest Awake sets
 * the static Instance, and OnEnable puts the content back at the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 横向布局自动移动
/// </summary>
public class SwitchImageItemMoveCtrl : PanelBase
{
    public static SwitchImageItemMoveCtrl Instance;
    private bool isAutoMovingContent;
    private Transform ViewContent;
    private Scrollbar switchImageScrollBar;

    /// <summary>
    /// MoveContent multiplies the content sizes by Screen.width / 720; currHeight is used only to
    /// log changes in screen height.
    /// </summary>
    private float originWidth = 720;
    private float currHeight = 1280;

    private void Awake()
    {
        Instance = this;
        isAutoMovingContent = false;
        ViewContent = transform.Find("Viewport/Content");
        switchImageScrollBar = transform.Find("SwitchImageScrollBar").GetComponent<Scrollbar>();
    }


    private void OnEnable()
    {
        ViewContent.GetComponent<RectTransform>().localPosition = Vector2.zero;
    }

    private void Update()
    {
        if (Screen.height != currHeight)
        {
            Debug.Log("当前屏幕高度===" + Screen.height);
            currHeight = Screen.height;
        }
    }

    /// <summary>
    /// 运动到选择项目
    /// </summary>
    public void ClearAndSetScrollImageSelect(string itemName)
    {

        for (int i = 0; i < ViewContent.childCount; i++)
        {
            SwitchImageItem scrollItem = ViewContent.GetChild(i).GetComponent<SwitchImageItem>();
            // Each matching child restarts the move, so when names repeat the last match wins.
            if (scrollItem.gameObject.name.Equals(itemName))
            {
                Debug.Log("Item Start Move====" + scrollItem.name);
                StopMoveScrollViewAuto();
                // Started by name so that StopCoroutine("MoveContent") can stop it.
                StartCoroutine("MoveContent", i);
            }
        }
    }

    


    /// <summary>
    /// 停止自动移动
    /// </summary>
    public void StopMoveScrollViewAuto()
    {
        // The flag is cleared only when MoveContent finishes normally, so after a stop it stays
        // true and the next call stops by name again.
        if (isAutoMovingContent)
        {
            Debug.Log("Stop...");
            StopCoroutine("MoveContent");
        }
    }


    IEnumerator MoveContent(int index)
    {
        Debug.Log("MoveContent Screen width is: " + Screen.width+ "Screen Height==="+Screen.height);

        isAutoMovingContent = true;
   
        RectTransform rectTrans = ViewContent.GetComponent<RectTransform>();
        float WidthRate = Screen.width / originWidth;
        Debug.Log("Parent Width==========" + rectTrans.sizeDelta.x);
        bool rightAlignment = false;

        // Nothing moves when the scaled content fits the screen.
        if (rectTrans.sizeDelta.x * WidthRate > Screen.width)
        {

            float unitWidth = rectTrans.GetChild(0).GetComponent<RectTransform>().sizeDelta.x * WidthRate;
            float space = rectTrans.GetComponent<GridLayoutGroup>().spacing.x * WidthRate;

            Debug.LogFormat("unit width is: {0}, child localscale is: {1}, space is: {2}", unitWidth, rectTrans.GetChild(0).localScale, space);

            // These are the distances from the item's centre to each edge of the content, with one
            // extra spacing. At width 1080 the rate is 1.5, so 200-wide cells with spacing 20
            // become 300 and 30. Item 3 of 10 then gets leftWidth 3×330+180 = 1170 and rightWidth
            // 6×330+180 = 2160.
            float leftWidth = index * (unitWidth + space) + (unitWidth * 0.5f + space);
            float rightWidth = ((rectTrans.childCount - 1) - index) * (unitWidth + space) + (unitWidth * 0.5f + space);

            float targetPosX = 0;

            // With both sides wider than half the screen the item is centred, here at -(1170-540)
            // = -630. Near the left end the target is 0; near the right end the content's right
            // edge meets the screen's right edge.
            if (leftWidth > Screen.width * 0.5f && rightWidth > Screen.width * 0.5f)
            {
                targetPosX = -(leftWidth - Screen.width * 0.5f);
            }
            else if (leftWidth < Screen.width * 0.5f)
            {
                targetPosX = 0;
            }
            else if (rightWidth < Screen.width * 0.5f)
            {
                Debug.Log("rectTrans.sizeDelta.x * WidthRate" + rectTrans.sizeDelta.x * WidthRate+"widthRate=="+WidthRate);
                targetPosX = -(rectTrans.sizeDelta.x * WidthRate - Screen.width);
                rightAlignment = true;
            }

            float offset = targetPosX - rectTrans.localPosition.x;
            // This is 1 minus the scrollbar value at the start; below 0.1 means the list already
            // sits near its right end.
            float offsetValue = 1 - switchImageScrollBar.value;

            // Each frame moves a tenth of the starting distance, so the slide takes about ten
            // frames unless a guard below ends it.
            float step = offset * 0.1f;

            while (Mathf.Abs(rectTrans.localPosition.x - targetPosX) > 1)
            {
                // Content pushed right of 0 snaps back to the start.
                if (rectTrans.localPosition.x > 0)
                {
                    rectTrans.localPosition = Vector2.zero;
                    break;
                }
                //在最右侧,滑动条为1的时候
                if (rightAlignment && offsetValue < 0.1f)
                {
                    break;
                }

                float currentPosX = rectTrans.localPosition.x;
                rectTrans.localPosition = new Vector2(currentPosX + step, 0);

                yield return null;
                // A scrollbar at 1 means the content has reached its right end.
                if (switchImageScrollBar.value == 1)
                {
                    break;
                }

            }

            // The exact target is applied unless the list is right-aligned; in that case the
            // scrollbar is set to 1 instead.
            if (switchImageScrollBar.value !=1 && !rightAlignment)
            {
                Debug.Log("最终目标点==="+targetPosX);
                rectTrans.localPosition = new Vector2(targetPosX, 0);
            }
            

            if (rightAlignment)
            {
                switchImageScrollBar.value = 1;
            }

        }

        //完成移动
        isAutoMovingContent = false;

    }






}
