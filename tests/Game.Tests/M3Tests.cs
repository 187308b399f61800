using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The match-3 level's jobs, driven as a player does through host's typed commands.
public class M3Tests
{
    private readonly ITestOutputHelper m_out;
    public M3Tests(ITestOutputHelper o) { m_out = o; }

    private static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.Null(Game.Execute(command));
        }
    }

    [Fact]
    public void Explore()
    {
        MapTests.Map();
        Run("click Canvas/Map/Buttons/Location0", "click DialogManager/DialogM3LevelStart(Clone)/Panel/ButtonStart");
        m_out.WriteLine(Game.Execute("show"));
    }
}
