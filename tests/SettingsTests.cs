using UnityEngine;
using Xunit;

/// <summary>The settings screen (GameState.Settings → SettingsPanel): switches, restore, links, dev info, back.</summary>
public class SettingsTests
{
    private static void OpenSettings(params string[] prefs)
    {
        Play.Boot(prefs);
        Play.Run("click SettingsButton", "wait 1");
        Assert.Equal(GameState.Settings, Play.State);
    }

    [Fact]
    public void Settings_SwitchesFlipLabelsStoredValuesAndSounds()
    {
        OpenSettings("games_count=1");

        Assert.Contains("SoundLabel: SOUND: OFF", Play.Run("click Sound", "screen"));
        Assert.Contains("sounds_enabled = 0", Play.Run("prefs sounds_enabled"));
        Assert.Contains("[sound] music_ingame muted", Play.Run("click Music"));
        Assert.Contains("MusicLabel: MUSIC: OFF", Play.Run("screen"));
        Assert.Contains("music_enabled = 0", Play.Run("prefs music_enabled"));
        Assert.Contains("NotifyLabel: NOTIFICATIONS: OFF", Play.Run("click Notify", "screen"));
        Assert.Contains("LocalNotifyEnable = 0", Play.Run("prefs LocalNotifyEnable"));

        // sound effects are silent while the switch is off, and play again once it is back on
        Assert.DoesNotContain("[sound] helly_flyup", Play.Run("click Back", "wait 1", "tap"));
        MissionTests.EndRunToResult();
        Assert.Contains("[sound] music_ingame unmuted", Play.Run("click StartPanelButton", "wait 1", "click SettingsButton", "wait 1", "click Sound", "click Music"));
        Assert.Contains("SoundLabel: SOUND: ON", Play.Run("screen"));
        Assert.Contains("[sound] helly_flyup", Play.Run("click Back", "wait 1", "tap"));
    }

    [Fact]
    public void Restore_AsksBillingOnce()
    {
        OpenSettings();

        Assert.Contains("[billing] restore: 0 owned products", Play.Run("click Restore"));
        Assert.True(Play.Stats.IsPurchaseRestored);
        Assert.DoesNotContain("[billing] restore", Play.Run("click Restore"));
    }

    [Fact]
    public void SupportAndPrivacyPolicy_OpenTheirLinks()
    {
        OpenSettings();

        Assert.Contains("[url] http://studio.example/support/", Play.Run("click Support"));
        Assert.Contains("[url] http://www.studio.example/wp-content/uploads/2017/09/Jelly-Copter-Privacy-Policy.pdf", Play.Run("click PrivacyPolicy"));
    }

    [Fact]
    public void VersionButton_FourTapsOpenDevInfo()
    {
        OpenSettings();

        Assert.DoesNotContain("[DevInfoPopUp", Play.Run("click version", "click version", "click version", "wait 1", "screen"));
        string screen = Play.Run("click version", "wait 1", "screen");
        Assert.Contains("[DevInfoPopUp(Clone)]", screen);
        Assert.Contains("Settings: JellySettings 1", screen);
    }

    [Fact]
    public void BackButtonAndBackKey_ReturnToStartScreen()
    {
        OpenSettings();
        Play.Run("click Back", "wait 1");
        Assert.Equal(GameState.TapToStart, Play.State);
        Assert.Contains("[StartPanel(Clone)]", Play.Run("screen"));

        Play.Run("click SettingsButton", "wait 1", "key escape", "wait 1");
        Assert.Equal(GameState.TapToStart, Play.State);
        Assert.DoesNotContain("[SettingsPanel", Play.Run("screen"));
    }
}
