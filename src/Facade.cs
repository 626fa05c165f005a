/*
 * Base of AppFacade. Commands go through Controller.Instance; managers are components on the
 * start scene's GameObject named AppManager, which survives scene loads, so they do too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Facade
{
    protected IController m_controller;
    private GameObject m_GameManager;
    private Dictionary<string, object> m_Managers = new Dictionary<string, object>();

    protected Facade()
    {
        InitFramework();
    }

    protected virtual void InitFramework()
    {
        if (m_controller != null) return;
        m_controller = Controller.Instance;
    }

    GameObject AppGameManager
    {
        get
        {
            if (m_GameManager == null)
            {
                m_GameManager = GameObject.Find("AppManager");
            }
            return m_GameManager;
        }
    }

    public virtual void RegisterCommand(string commandName, Type commandType)
    {
        m_controller.RegisterCommand(commandName, commandType);
    }

    public void RemoveMultiCommand(params string[] commandName)
    {
        for (int i = 0; i < commandName.Length; i++)
        {
            m_controller.RemoveCommand(commandName[i]);
        }
    }

    public void SendMessageCommand(string message, object body = null)
    {
        m_controller.ExecuteCommand(new Message(message, body));
    }

    /// <summary>
    /// Adds the manager once; a second call returns the one already added.
    /// </summary>
    public T AddManager<T>() where T : Component
    {
        T manager = GetManager<T>();
        if (manager != null)
        {
            return manager;
        }
        manager = AppGameManager.AddComponent<T>();
        m_Managers[typeof(T).Name] = manager;
        return manager;
    }

    /// <summary>
    /// Null when the manager was not added (or has been destroyed).
    /// </summary>
    public T GetManager<T>() where T : class
    {
        object manager;
        if (!m_Managers.TryGetValue(typeof(T).Name, out manager) || (manager as UnityEngine.Object) == null)
        {
            return null;
        }
        return (T)manager;
    }

    public void RemoveManager<T>() where T : Component
    {
        T manager = GetManager<T>();
        m_Managers.Remove(typeof(T).Name);
        if (manager != null)
        {
            UnityEngine.Object.Destroy(manager);
        }
    }
}
