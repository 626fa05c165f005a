/*
 * Blocks repeat clicks on the Button on the same object: each click disables the Button component
 * and re-enables it _chickInterval seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class LimitClickBtnTime : PanelBase
{
    private Button button;
    public float _chickInterval = 0.4f;//限制时间

    private void Awake()
    {
        button = transform.GetComponent<Button>();
        RegisterButtonOnClick(button, LimitBtnClick);
    }

    /// <summary>
    /// Re-enables the Button whenever the object is enabled, in case a click left it disabled.
    /// </summary>
    void OnEnable()
    {
        if (!button.enabled)
            button.enabled = true;
    }

    private void LimitBtnClick()
    {
        if (button != null)
            button.enabled = false;//这个方法会在原来按钮事件的基础上再添加一个事件，关掉这个事件
        Invoke("enableCollider", _chickInterval);//调用启用碰撞器的方法
    }

    void enableCollider()
    {
        button.enabled = true;
    }

}
