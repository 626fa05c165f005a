/*
 * Static shortcuts to framework managers. Each field is read from the facade once, when the class
 * is first touched. Touching the class before StartUpCommand has added the managers leaves nulls
 * that are never refreshed.
 */
using UnityEngine;

public  class ManagerFacade
{

    /// <summary>
    /// 资源加载模块
    /// </summary>
    public static ResourceManager ResMgr = AppFacade.Instance.GetManager<ResourceManager>();
    /// <summary>
    /// 逻辑管理模块
    /// </summary>
    public static GameLogicManager GameMgr = AppFacade.Instance.GetManager<GameLogicManager>();

    /// <summary>
    /// 界面管理模块
    /// </summary>
    public static PanelManager PanelMgr = AppFacade.Instance.GetManager<PanelManager>();
    /// <summary>
    /// 对象池管理模块
    /// </summary>
    public static ObjectPoolManager PoolMgr = AppFacade.Instance.GetManager<ObjectPoolManager>();
    /// <summary>
    /// 网络管理模块
    /// </summary>
    public static NetWorkManager NetMgr = AppFacade.Instance.GetManager<NetWorkManager>();
	/// <summary>
    /// 线程管理模块
    /// </summary>
    public static ThreadManager ThreadMgr = AppFacade.Instance.GetManager<ThreadManager>();
   
}
