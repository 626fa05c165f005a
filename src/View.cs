/*
 * Base view that receives framework messages through OnMessage, which does nothing unless
 * overridden.
 */
using UnityEngine;

public class View : Base, IView
{
    public View() { }

    /// <summary>
    /// 接收消息
    /// </summary>
    /// <param name="message"></param>
    public virtual void OnMessage(IMessage message) { }
}
