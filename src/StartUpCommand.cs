/*
 * Command run by the StartUp message: Execute adds each framework manager to the facade, so they
 * exist before anything fetches them through GetManager.
 */
using UnityEngine;

/// <summary>
/// 启动工程框架入口
/// </summary>
public class StartUpCommand : CommandController
{
    public StartUpCommand() { }
    public override void Execute(IMessage message)
    {
        //立即初始化管理器，初始化后，即开始监听消息
        AppFacade.Instance.AddManager<ResourceManager>();
        AppFacade.Instance.AddManager<ResourceUpdateManager>();
        AppFacade.Instance.AddManager<NetWorkManager>();
        AppFacade.Instance.AddManager<ThreadManager>();
        AppFacade.Instance.AddManager<SoundManager>();
        AppFacade.Instance.AddManager<ObjectPoolManager>();
        AppFacade.Instance.AddManager<PanelManager>();
        // Added last, after every manager its methods reach through Base.
        AppFacade.Instance.AddManager<GameLogicManager>();
        Debug.Log("工程框架消息发送===");
    }
}
