/*
 * Panel that shows a text tip: it listens for the InfoTip message while registered and writes the
 * message's value into its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoTipPanelCtrl : PanelBase
{
    Text infoTipTxt;
    Transform infoTipImg;

    void Awake()
    {
        infoTipTxt = transform.Find("InfoTipImg/InfoTipTxt").GetComponent<Text>();
        infoTipImg = transform.Find("InfoTipImg");
    }
    public override void OnInit()
    {
        if (Screen.width > Screen.height)
        {
            // In landscape the tip shrinks by height over width, so 1920 by 1080 gives 0.5625.
            float scale = Screen.height * 1.0f / Screen.width;
            infoTipImg.localScale = Vector3.one * scale;
        }
    }
    public override void OnAddListener()
    {
        this.ReceiveMessage(PanelMessageType.InfoTip.ToString(), MessageNotifyCallFunc);
    }

    public override void OnRemoveLister()
    {
        this.RemoveMessage(PanelMessageType.InfoTip.ToString(), MessageNotifyCallFunc);
    }

    void MessageNotifyCallFunc(KeyValuesUpdate kv)
    {
        Debug.Log("信息提示接受到的消息=="+kv.Values);
        // Null values leave the current text; anything else is shown via ToString.
        if (kv.Values == null)
        {
            return;
        }
        MessageNotify(kv.Values.ToString());
    }

    public void MessageNotify(string message)
    {
        this.infoTipTxt.text = message;
    }

}
