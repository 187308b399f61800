using Host;
using Xunit;

// What the job tests share: typed commands run as host runs them, and whether a dialog is open.
internal static class Commands
{
    // Runs each command; none may answer with an error or log an exception.
    internal static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            var exceptions = UnityEngine.Engine.LoggedExceptions;
            Assert.Null(Game.Execute(command));
            Assert.True(exceptions == UnityEngine.Engine.LoggedExceptions, "an exception was logged by: " + command);
        }
    }

    internal static bool IsOpen<T>() where T : DialogBase
    {
        return DialogManager.Instance.GetDialog<T>().IsOpen;
    }
}
