/*
 * One direction arrow in the street view. SetArrowBtn stores a payload and a callback, and a click
 * passes the payload to the callback when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class StreetDirArrowButton : StreetDirArrowBase
{
    private Button arrowBtn;


    private void Awake()
    {
        arrowBtn = GetComponent<Button>();
        StaticBatchingUtility.Combine(gameObject);
        RegisterButtonOnClick(arrowBtn, OnArrowBtnOnClick);
    }


    public void SetArrowBtn(object data, System.Action<object> func)
    {
        this.data = data;
        clickFunc = func;
    }

    private void OnArrowBtnOnClick()
    {
        Debug.Log("点击了方向键"+transform.name);
        if (clickFunc != null)
        {
            clickFunc(data);
        }
    }
}
