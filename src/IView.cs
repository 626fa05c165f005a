/// <summary>
/// Views receive messages dispatched by the controller.
/// </summary>
public interface IView
{
    /// <summary>
    /// 收到IController发送的消息
    /// </summary>
    /// <param name="message"></param>
    void OnMessage(IMessage message);

}
