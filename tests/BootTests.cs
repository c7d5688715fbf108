using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootShowsStartScreenWithHoveringCharacter()
    {
        Play.Boot();
        Assert.Equal(GameState.TapToStart, Play.State);
        string screen = Play.Run("screen");
        Assert.Contains("[StartPanel(Clone)]", screen);
        Assert.Contains("[CoinsPanel(Clone)]", screen);
        Assert.Contains("character ", Play.Run("world"));
    }
}
