using System;
using UnityEngine;

/// <summary>
/// The sound and music switches (kept in PlayerPrefs) and the short calls the game plays sounds with.
/// The sounds themselves are played by the SoundManager.
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    #region Constants

    public const string SOUNDS_ENABLED_KEY = "sounds_enabled";
    public const string MUSIC_ENABLED_KEY = "music_enabled";

    #endregion Constants

    #region Events

    public static event Action<bool> OnSoundChanged;
    public static event Action<bool> OnMusicChanged;

    #endregion Events

    #region Properties

    public bool IsSoundsEnabled
    {
        get { return PlayerPrefs.GetInt(SOUNDS_ENABLED_KEY, 1) != 0; }
    }

    public bool IsMusicEnabled
    {
        get { return PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) != 0; }
    }

    #endregion Properties

    #region Switches

    public void EnableSounds()
    {
        SetSwitch(SOUNDS_ENABLED_KEY, true, OnSoundChanged);
    }

    public void DisableSounds()
    {
        SetSwitch(SOUNDS_ENABLED_KEY, false, OnSoundChanged);
    }

    public void EnableMusic()
    {
        SetSwitch(MUSIC_ENABLED_KEY, true, OnMusicChanged);
    }

    public void DisableMusic()
    {
        SetSwitch(MUSIC_ENABLED_KEY, false, OnMusicChanged);
    }

    private static void SetSwitch(string key, bool isEnabled, Action<bool> changed)
    {
        PlayerPrefs.SetInt(key, isEnabled ? 1 : 0);
        PlayerPrefs.Save();
        if (changed != null)
        {
            changed(isEnabled);
        }
    }

    #endregion Switches

    #region Playing

    public static void PlayAudioWithKey(string key)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.Play(key, false);
    }

    /// <summary>
    /// Plays key unless it is playing already.
    /// </summary>
    public static void PlaySingleAudioWithKey(string key)
    {
        SoundManager soundManager = SingletonMonoBehaviour<SoundManager>.Instance;
        if (!soundManager.IsPlaying(key))
        {
            soundManager.Play(key, false);
        }
    }

    /// <summary>
    /// Stops key. The game only stops at once (delay 0).
    /// </summary>
    public static void StopAudioWithKey(string key, float delay)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.Stop(key);
    }

    #endregion Playing
}
