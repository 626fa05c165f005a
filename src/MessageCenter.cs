/*
 * Static message hub: listeners are kept per message type and every listener of a type gets the
 * KeyValuesUpdate sent with it.
 */
using System.Collections.Generic;

public static class MessageCenter
{
    public delegate void DeleMessageDelivery(KeyValuesUpdate kv);

    private static Dictionary<string, DeleMessageDelivery> _dicMessages = new Dictionary<string, DeleMessageDelivery>();

    public static void AddMsgListener(string messageType, DeleMessageDelivery handler)
    {
        if (!_dicMessages.ContainsKey(messageType))
        {
            _dicMessages.Add(messageType, null);
        }
        _dicMessages[messageType] += handler;
    }

    public static void RemoveMsgListener(string messageType, DeleMessageDelivery handler)
    {
        if (_dicMessages.ContainsKey(messageType))
        {
            _dicMessages[messageType] -= handler;
        }
    }

    public static void ClearAllMsgListener()
    {
        _dicMessages.Clear();
    }

    /// <summary>
    /// A type nobody listens to is ignored.
    /// </summary>
    public static void SendMessage(string messageType, KeyValuesUpdate kv)
    {
        DeleMessageDelivery del;
        if (_dicMessages.TryGetValue(messageType, out del) && del != null)
        {
            del(kv);
        }
    }
}
