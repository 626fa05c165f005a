/*
 * The framework's IController: message names map to command types (a new command runs for each
 * message) and to the views registered for them (each gets OnMessage).
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Commands are looked up by the exact message name, and views are keyed by the view instance
/// itself, so one view object has one list however many times it registers.
/// </summary>
public class Controller : IController
{
    /// <summary>
    /// Created on the first read of Instance and then shared by every caller, including each
    /// Facade's InitFramework.
    /// </summary>
    private static IController m_instance;
    /// <summary>
    /// One command type per message name; registering the same name again replaces the earlier
    /// type.
    /// </summary>
    private Dictionary<string, Type> m_commandMap = new Dictionary<string, Type>();
    /// <summary>
    /// For each view, the message names it receives, with no duplicates; RemoveViewCommand drops a
    /// view whose list becomes empty.
    /// </summary>
    private Dictionary<IView, List<string>> m_viewCmdMap = new Dictionary<IView, List<string>>();

    public static IController Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Controller();
            }
            return m_instance;
        }
    }

    public void ExecuteCommand(IMessage message)
    {
        Type commandType;
        // The command runs before any view sees the message; with no command registered, the
        // registered views are still called.
        if (m_commandMap.TryGetValue(message.Name, out commandType))
        {
            // A fresh instance is made for every message, so a command keeps nothing between
            // messages; the type needs a parameterless constructor and must implement ICommand, or
            // this line throws.
            ICommand command = (ICommand)Activator.CreateInstance(commandType);
            command.Execute(message);
        }
        // Views may register or remove themselves while handling, so walk a copy.
        foreach (var item in new List<KeyValuePair<IView, List<string>>>(m_viewCmdMap))
        {
            if (item.Value.Contains(message.Name))
            {
                item.Key.OnMessage(message);
            }
        }
    }

    public void RegisterCommand(string messageName, Type commandType)
    {
        m_commandMap[messageName] = commandType;
    }

    public void RegisterViewCommand(IView view, string[] commandNames)
    {
        List<string> names;
        if (!m_viewCmdMap.TryGetValue(view, out names))
        {
            names = new List<string>();
            m_viewCmdMap.Add(view, names);
        }
        foreach (string name in commandNames)
        {
            // Duplicates are skipped, so registering a name twice still gives the view one
            // OnMessage per message.
            if (!names.Contains(name)) names.Add(name);
        }
    }

    public bool HasCommand(string messageName)
    {
        return m_commandMap.ContainsKey(messageName);
    }

    public void RemoveCommand(string messageName)
    {
        m_commandMap.Remove(messageName);
    }

    public void RemoveViewCommand(IView view, string[] commandNames)
    {
        List<string> names;
        if (!m_viewCmdMap.TryGetValue(view, out names))
        {
            // A view that never registered is ignored.
            return;
        }
        foreach (string name in commandNames)
        {
            names.Remove(name);
        }
        // Once its last name is removed, the view leaves the map and ExecuteCommand no longer
        // visits it.
        if (names.Count == 0)
        {
            m_viewCmdMap.Remove(view);
        }
    }
}
