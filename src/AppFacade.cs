/*
 * Lazily created singleton facade. During framework init it maps the StartUp message to
 * StartUpCommand. StartUp sends that message once and then removes the command registration.
 */
using UnityEngine;

public class AppFacade : Facade
{
    private static AppFacade _instance;

    public static AppFacade Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AppFacade();
            }
            return _instance;
        }
    }


    protected override void InitFramework()
    {
        base.InitFramework();
        RegisterCommand("StartUp", typeof(StartUpCommand));//注册启动管理器
    }

    //注册管理器之间的通讯信息
    public void StartUp()
    {
        SendMessageCommand("StartUp");//发送框架启动消息，在StartUpCommand.cs中监听
        RemoveMultiCommand("StartUp");
    }

}
