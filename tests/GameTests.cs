using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartFillsTheBoardFromTheLevel()
    {
        var game = Play.Start(Play.Level("Rn Gn\nBn Yn"));
        Assert.Equal("Rn", Play.At(0, 0));
        Assert.Equal("Yn", Play.At(1, 1));
        Assert.Equal("Score 0  Moves 10  Target 1000", GameGuiJelly.instance.text);
    }
}
