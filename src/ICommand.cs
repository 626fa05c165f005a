/// <summary>
/// Command whose Execute handles the one message passed to it.
/// </summary>
public interface ICommand
{
    void Execute(IMessage message);
}
