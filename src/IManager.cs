/// <summary>
/// Marks the framework's managers, which the facade adds to the AppManager GameObject.
/// </summary>
public interface IManager
{
}
