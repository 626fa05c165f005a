/// <summary>
/// No-op command base; subclasses such as StartUpCommand override Execute to react to a message.
/// </summary>
public class CommandController : ICommand
{

    public CommandController() { }


    public virtual void Execute(IMessage message) { }
}
