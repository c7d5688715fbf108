/*
 * Drives the settings menu. Initialize wires each button once. Init refreshes the version, sound,
 * music and notification labels and subscribes to the manager change events, and Finish removes
 * those same handlers. The toggle clicks only flip state in AudioManager or NotifyManager, and the
 * labels are rewritten by the event handlers here. Update sends the Escape key either to the
 * developer popup or to GameManager, and quick taps on the version button open that popup.
 */
using Seltalio;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : PanelBase
{
    [SerializeField] private Button Back;
    [SerializeField] private Button Sound, Music, Notify, Restore, Support, PrivacyPolicy;
    [SerializeField] private Button version;

    [SerializeField] private TextMeshProUGUI SoundLabel;
    [SerializeField] private TextMeshProUGUI MusicLabel;
    [SerializeField] private TextMeshProUGUI NotifyLabel;
    [SerializeField] private TextMeshProUGUI VersionLabel;
    [SerializeField] private Transform contentTransform;

    /// <summary>
    /// Label keys are built by appending ON_STATE_KEY or OFF_STATE_KEY to these prefixes, e.g.
    /// MUSIC_KEY plus "on" gives "ui.screen.settings.music.audio.on".
    /// </summary>
    public const string MUSIC_KEY = "ui.screen.settings.music.audio.";
    public const string SOUND_KEY = "ui.screen.settings.sound.audio.";
    public const string NOTIFY_KEY = "ui.screen.settings.notify.";

    const string PRIVACY_POLICY_URL = "http://www.studio.example/wp-content/uploads/2017/09/Jelly-Copter-Privacy-Policy.pdf";
    const string SUPPORT_URL = "http://studio.example/support/";

    public const string ON_STATE_KEY = "on";
    public const string OFF_STATE_KEY = "off";
    int counter = 0; // счётчик кол-ва нажатий на версию приложения
    /// <summary>
    /// Set when the developer popup is opened from the version button, so Escape closes that popup
    /// instead of going to GameManager.
    /// </summary>
    bool isOpen = false;
    float timer = 5;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);

        Back.onClick.AddListener(Back_OnClick);
        Sound.onClick.AddListener(Sound_OnClick);
        Music.onClick.AddListener(Music_OnClick);
        Notify.onClick.AddListener(Notify_OnClick);
        Restore.onClick.AddListener(Restore_OnClick);
        Support.onClick.AddListener(Support_OnClick);
        PrivacyPolicy.onClick.AddListener(PrivacyPolicy_OnClick);
        version.onClick.AddListener(OpenDevScreenPopUp);
    }

    public override void Init()
    {
        base.Init();

        VersionLabel.text = "v" + Application.version;

        GatheringDevInfo();

        UIManager.Instance.GetMenu<ResultPanel>().HidenMethod();
        // Subscribes only when the manager exists, then calls each handler once with the current
        // value so the labels are right before any change event arrives.
        if (AudioManager.InstanceIfExist != null)
        {
            AudioManager.OnMusicChanged += AudioManager_OnMusicChanged;
            AudioManager.OnSoundChanged += AudioManager_OnSoundChanged;

            AudioManager_OnMusicChanged(AudioManager.Instance.IsMusicEnabled);
            AudioManager_OnSoundChanged(AudioManager.Instance.IsSoundsEnabled);
        }

        if (NotifyManager.InstanceIfExist != null)
        {
            NotifyManager.OnLocalNotificationsEnabled += NotifyManager_OnLocalNotificationsEnabled;
            NotifyManager_OnLocalNotificationsEnabled(NotifyManager.Instance.IsLocalNotificationsEnable);
        }
    }

    /// <summary>
    /// Removes the handlers added in Init; without this the static events would keep calling into
    /// this panel after it finishes.
    /// </summary>
    public override void Finish()
    {
        base.Finish();

        if (AudioManager.InstanceIfExist != null)
        {
            AudioManager.OnMusicChanged -= AudioManager_OnMusicChanged;
            AudioManager.OnSoundChanged -= AudioManager_OnSoundChanged;
        }

        if (NotifyManager.InstanceIfExist != null)
        {
            NotifyManager.OnLocalNotificationsEnabled -= NotifyManager_OnLocalNotificationsEnabled;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isOpen)
            {
                UIManager.Instance.CloseModal<DevInfoPopUp>();
                isOpen = false;
            }
            else
            {
                GameManager.Instance.AndroidbackButton(GameState.Settings);
            }
        }
    }

    private void Back_OnClick()
    {
        UIManager.Instance.CloseMenu();
        GameManager.Instance.CurrentGameState = GameState.TapToStart;
    }

    void Sound_OnClick()
    {
        LevelManager.Instance.StopVolumeChange();
        // The label is not set here; only AudioManager_OnSoundChanged, subscribed in Init, writes
        // it.
        if (AudioManager.Instance.IsSoundsEnabled)
        {
            AudioManager.Instance.DisableSounds();
        }
        else
        {
            AudioManager.Instance.EnableSounds();
        }
    }

    void Music_OnClick()
    {
        LevelManager.Instance.StopVolumeChange();
        if (AudioManager.Instance.IsMusicEnabled)
        {
            AudioManager.Instance.DisableMusic();
        }
        else
        {
            AudioManager.Instance.EnableMusic();
        }
    }

    void Notify_OnClick()
    {
        NotifyManager.Instance.IsLocalNotificationsEnable = !NotifyManager.Instance.IsLocalNotificationsEnable;
    }

    void Restore_OnClick()
    {
        // Restore runs at most once, because the StatisticsManager flag is set right after the
        // restore starts, so later taps are ignored whatever the outcome.
        if (ShopManager.Instance.CanMakePurchase() && !StatisticsManager.Instance.IsPurchaseRestored)
        {
            ShopManager.Instance.RestorePurchases(ShopManager_RestoreTransactions);
            StatisticsManager.Instance.IsPurchaseRestored = true;
        }
    }

    void Support_OnClick()
    {
        Application.OpenURL(SUPPORT_URL);
    }
    private void OpenDevScreenPopUp()
    {
        // Each tap schedules its own reset to 0 after a delay of 4, and the first tap's reset is
        // not cancelled. The popup therefore opens only if four taps land within that delay of the
        // first. For example, taps at 0, 1, 2 and 3 open it, and the reset at 4 clears the count.
        counter += 1;

        if (counter >= 4)
        {
            isOpen = true;
            UIManager.Instance.OpenModal<DevInfoPopUp>().DevScreenPopUp("ui.screen.roulette.accept", null);
        }
        Scheduler.Instance.CallMethodWithDelay(this, () => { counter = 0; }, 4);
    }

    public static void SendEmail(string email = "support@studio.example", string subject = "Help Jelly Copter", string body = "Dear support, ")
    {
        string subjectEscaped = EscapeURL(subject);
        string bodyEscaped = EscapeURL(body);

        Application.OpenURL("mailto:" + email + "?subject=" + subjectEscaped + "&body=" + bodyEscaped);
    }

    public static string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    private void PrivacyPolicy_OnClick()
    {
        Application.OpenURL(PRIVACY_POLICY_URL);
    }

    void AudioManager_OnMusicChanged(bool result)
    {
        MusicLabel.text = LocalisationManager.LocalizedStringOrSource(MUSIC_KEY + (result ? ON_STATE_KEY : OFF_STATE_KEY));
    }

    void AudioManager_OnSoundChanged(bool result)
    {
        SoundLabel.text = LocalisationManager.LocalizedStringOrSource(SOUND_KEY + (result ? ON_STATE_KEY : OFF_STATE_KEY));
    }

    void NotifyManager_OnLocalNotificationsEnabled(bool isEnabled)
    {
        NotifyLabel.text = LocalisationManager.LocalizedStringOrSource(NOTIFY_KEY + (isEnabled ? ON_STATE_KEY : OFF_STATE_KEY));
    }

    void ShopManager_RestoreTransactions(bool result)
    {
        ShopManager.Instance.RestorePurchases(null);
    }

    void GatheringDevInfo()
    {
    }

}
