/*
 * MonoBehaviour base for framework managers and views. It hands out the facade and each manager
 * through lazily cached properties. It lets subclasses register view commands with Controller. It
 * also wraps MessageCenter for sending and listening by message-type string. The caches are per
 * instance, while Controller and MessageCenter are reached statically.
 */
using System.Collections.Generic;
using UnityEngine;

public class Base : MonoBehaviour
{
    //工程框架管理器

    //获取一个特定的管理器---  
    protected AppFacade facade
    {
        get
        {
            if (m_Facade == null)
            {
                m_Facade = AppFacade.Instance;
            }
            return m_Facade;
        }
    }

    /// <summary>
    /// 资源更新相关的管理器
    /// </summary>
    protected ResourceUpdateManager UpdateMgr
    {
        get
        {
            // Each manager getter caches only a non-null result. If it is read before
            // StartUpCommand has added the manager, it returns null and looks again on the next
            // read instead of keeping the null.
            if (m_UpdateMgr == null)
            {
                m_UpdateMgr = facade.GetManager<ResourceUpdateManager>();
            }
            return m_UpdateMgr;
        }
    }
    /// <summary>
    /// 资源加载相关的管理器
    /// </summary>
    protected ResourceManager ResMgr
    {
        get
        {
            if (m_ResourceMgr == null)
            {
                m_ResourceMgr = facade.GetManager<ResourceManager>();
            }
            return m_ResourceMgr;
        }
    }
    /// <summary>
    /// 游戏逻辑相关的管理器
    /// </summary>
    protected GameLogicManager GameMgr
    {
        get
        {
            if (m_GameMgr == null)
            {
                m_GameMgr = facade.GetManager<GameLogicManager>();
            }
            return m_GameMgr;
        }
    }
    /// <summary>
    /// 线程相关的管理器    
    /// </summary>
    protected ThreadManager ThreadMgr
    {
        get
        {
            if (m_ThreadMgr == null)
            {
                m_ThreadMgr = facade.GetManager<ThreadManager>();
            }
            return m_ThreadMgr;
        }
    }
    /// <summary>
    /// 音频相关的管理器
    /// </summary>
    protected SoundManager SoundMgr
    {
        get
        {
            if (m_SoundMgr == null)
            {
                m_SoundMgr = facade.GetManager<SoundManager>();
            }
            return m_SoundMgr;
        }
    }
    /// <summary>
    /// 窗口相关的管理器
    /// </summary>
    protected PanelManager PanelMgr
    {
        get
        {
            if (m_PanelMgr == null)
            {
                m_PanelMgr = facade.GetManager<PanelManager>();
            }
            return m_PanelMgr;
        }
    }
    /// <summary>
    /// 网络相关的管理器    
    /// </summary>
    protected NetWorkManager NetMgr
    {
        get
        {
            if (m_NetMgr == null)
            {
                m_NetMgr = facade.GetManager<NetWorkManager>();
            }
            return m_NetMgr;
        }
    }
    /// <summary>
    /// 对象池相关的管理器
    /// </summary>
    protected ObjectPoolManager ObjectPoolMgr
    {
        get
        {
            if (m_PoolMgr == null)
            {
                m_PoolMgr = facade.GetManager<ObjectPoolManager>();
            }
            return m_PoolMgr;
        }
    }


    #region  管理器之间消息通讯方式
    /// <summary>
    /// 框架类中实例Controller.Instance需赋予，游戏逻辑实体将传递(command和data)）相同的Controller中的code码，监听到code码进行：添加==消息的方案
    /// 模块注册管理消息，当Controller发送消息时将触发消息对应的Command处理类
    /// </summary>
    protected void RegisterCommandMessage(IView view, List<string> message)
    {

        // Null or empty lists register nothing; otherwise the names are passed to Controller as an
        // array together with the view.
        if (message == null || message.Count == 0)
        {
            return;
        }
        Controller.Instance.RegisterViewCommand(view, message.ToArray());
    }


    /// <summary>
    /// 移除模块管理消息
    /// </summary>
    protected void RemoveCommandMessage(IView view, List<string> message)
    {
        // Uses the same guard as registration; pass the same view and names that were registered.
        if (message == null || message.Count == 0)
        {
            return;
        }
        Controller.Instance.RemoveViewCommand(view, message.ToArray());
    }
    #endregion

    #region 管理器之间的发送和接收消息


    /// <summary>
    /// 发送消息3个参数
    /// </summary>
    /// <param name="msgType">MessageType的消息类型</param>
    /// <param name="msgName"></param>
    /// <param name="msgContent"></param>
    protected void SendMessage(string msgType ,string msgName = null, object msgContent = null)
    {
        // Name and content are wrapped in a KeyValuesUpdate whose third value is null, and the
        // message is routed by msgType alone. Example: SendMessage("StartComplete") delivers a
        // KeyValuesUpdate with a null name and null content to every listener added for that type.
        KeyValuesUpdate msg = new KeyValuesUpdate(msgName,msgContent,null);
        MessageCenter.SendMessage(msgType, msg);
    }

    /// <summary>
    /// 接收message，需要给一个类型来接收
    /// </summary>
    public void ReceiveMessage(string messageType, MessageCenter.DeleMessageDelivery hangler)
    {
        // Handlers stay registered until RemoveMessage is called with the same type and delegate,
        // or until GameLogicManager.OnDestroy clears all listeners.
        MessageCenter.AddMsgListener(messageType, hangler);
    }
    protected void RemoveMessage(string messageType, MessageCenter.DeleMessageDelivery hangler)
    {
        MessageCenter.RemoveMsgListener(messageType,hangler);
    }
    #endregion

    //变量声明
    private AppFacade m_Facade;
    /// <summary>
    /// Per-instance caches behind the manager properties above; a null entry means the manager has
    /// not been found yet.
    /// </summary>
    private PanelManager m_PanelMgr;
    private NetWorkManager m_NetMgr;
    private SoundManager m_SoundMgr;
    private ObjectPoolManager m_PoolMgr;
    private GameLogicManager m_GameMgr;
    private ResourceManager m_ResourceMgr;
    private ThreadManager m_ThreadMgr;
    private ResourceUpdateManager m_UpdateMgr;
}
