/// <summary>
/// Carries one keyed update message: a string key, a value of any type and an optional sender
/// GameObject. All three are set once in the constructor and exposed only through getters, so a
/// message can't be changed after it is made.
/// </summary>
public class KeyValuesUpdate
{
    private string _key;
    private object _Values;
    private UnityEngine.GameObject _Sender;
    public KeyValuesUpdate(string key,object values,UnityEngine.GameObject Msgsender=null)
    {
        this._key = key;
        this._Values = values;
        this._Sender = Msgsender;
    }
    /// <summary>
    /// 获取key
    /// </summary>
    public string Key
    {
        get
        {
            return this._key;
        }
    }
    /// <summary>
    /// 获取值
    /// </summary>
    public object Values
    {
        get
        {
            return this._Values;
        }
    }
    /// <summary>
    /// 发送者
    /// </summary>
    public UnityEngine.GameObject MsgSender
    {
        get
        {
            return _Sender;
        }
    }
}
