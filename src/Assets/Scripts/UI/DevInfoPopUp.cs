using System;
using UnityEngine;

/// <summary>
/// The hidden developer popup of the settings screen: shows what the game knows about the device,
/// the build and the online settings it runs with.
/// </summary>
public class DevInfoPopUp : GenericPanelPopup
{
    #region Fields

    private const string TITLE = "DEV INFO";

    #endregion

    #region Methods

    public void DevScreenPopUp(string buttonKey, Action buttonCallback)
    {
        SetGenericPopup(TITLE, GatherDevInfo(), buttonKey, buttonCallback);
    }

    private static string GatherDevInfo()
    {
        Settings settings = OnlineSettingsManager.Settings;
        return "Version: " + Application.version
            + "\nPlatform: " + Application.platform
            + "\nDevice: " + SystemInfo.deviceModel
            + "\nOS: " + SystemInfo.operatingSystem
            + "\nDevice ID: " + SystemInfo.deviceUniqueIdentifier
            + "\nLanguage: " + Application.systemLanguage
            + "\nCountry: " + SingletonMonoBehaviour<AnalyticsManager>.Instance.userCountry
            + "\nSettings: " + settings.Name + " " + settings.FileVersion
            + "\nTest: " + settings.TestInstance + " / " + settings.TestVariation;
    }

    #endregion
}
