/// <summary>
/// A saved-data update step that UpdateScriptsExecutor runs once, in DataVersion order.
/// </summary>
public interface IUpdateScript
{
    int DataVersion { get; }

    void Run();
}
