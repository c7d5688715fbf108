using System.Linq;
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

        // flown in, the copter hovers up and down on the start screen
        float[] heights = Enumerable.Range(0, 5).Select(i => { Play.Run("wait 0.3"); return Play.Copter.transform.position.y; }).ToArray();
        Assert.Equal(0f, Play.Copter.transform.position.x, 1);
        Assert.True(heights.Max() - heights.Min() > 0.2f, string.Join(", ", heights));
    }
}
