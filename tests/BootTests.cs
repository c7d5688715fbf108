using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void SceneBootsToStartScreen()
    {
        Host.Reset();
        Program.Boot(null);
        Program.Wait(1f);
        Assert.Equal(GameState.TapToStart, SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState);
    }
}
