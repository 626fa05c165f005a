/*
 * Controller contract: maps message names to command types or views, runs the command for a
 * message, and removes or checks registrations.
 */
using UnityEngine;

public interface IController
{

    void RegisterCommand(string messageName, System.Type commandType);

    void RegisterViewCommand(IView view, string[] commandName);

    void ExecuteCommand(IMessage message);

    void RemoveCommand(string messageName);

    void RemoveViewCommand(IView view, string[] commandNames);

    bool HasCommand(string messageName);

}
