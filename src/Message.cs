/*
 * Plain message object: a name fixed at construction plus an optional body and type that can be
 * set later. ToString prints all three, showing null for missing ones.
 */
using System;

public class Message : IMessage
{
    private string m_name; //消息的名称，必须在基于Message的类中指定
    private string m_type; //消息类型，如：弹出类、弹出消息类、关闭类、显示类、销毁类等
    private object m_body; //可选的消息参数，消息携带数据
    //初始化方法（提供重载方法）
    public Message(string name) : this(name, null, null) { }

    public Message(string name, object body) : this(name, body, null) { }

    /// <summary>
    /// The shorter constructors forward here with null for whichever of body and type they omit.
    /// </summary>
    public Message(string name, object body, string type) {
        this.m_name = name;
        this.m_body = body;
        this.m_type = type;
    }
    //描述消息
    public override string ToString()
    {
        string msg = "Notification Name: " + Name;
        msg += "\nBody:" + ((Body == null) ? "null" : Body.ToString());
        msg += "\nType" + ((Type == null) ? "null" : Type);
        return msg;
    }
    //消息属性（继承自iMessage接口）
    public virtual string Name { get {return m_name; } 
    }
    public virtual object Body { get {return m_body;} set { this.m_body = value; } 
    }
    public virtual string Type { get {return m_type;} set { this.m_type = value; } 
    }


}
