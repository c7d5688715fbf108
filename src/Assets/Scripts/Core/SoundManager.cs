using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music by key: one AudioSource per key on this GameObject, created when the
/// key is first played. Sounds are muted while the sound switch is off, music while the music switch is off.
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    #region Serialized Fields

    /// <summary>
    /// The clips, each named after the key it is played with.
    /// </summary>
    [SerializeField]
    private List<AudioClip> clips = new List<AudioClip>();

    #endregion Serialized Fields

    #region Private Fields

    private readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
    private string musicKey;

    #endregion Private Fields

    #region Unity Methods

    private void OnEnable()
    {
        AudioManager.OnSoundChanged += AudioManager_OnSoundChanged;
        AudioManager.OnMusicChanged += AudioManager_OnMusicChanged;
    }

    private void OnDisable()
    {
        AudioManager.OnSoundChanged -= AudioManager_OnSoundChanged;
        AudioManager.OnMusicChanged -= AudioManager_OnMusicChanged;
    }

    #endregion Unity Methods

    #region Sounds

    public void Play(string key, bool loop = false)
    {
        AudioSource source = GetSource(key);
        source.loop = loop;
        source.Play();
    }

    public void Stop(string key)
    {
        AudioSource source;
        if (sources.TryGetValue(key, out source) && source != null)
        {
            source.Stop();
        }
    }

    public bool IsPlaying(string key)
    {
        AudioSource source;
        return sources.TryGetValue(key, out source) && source != null && source.isPlaying;
    }

    #endregion Sounds

    #region Music

    /// <summary>
    /// Plays key as the music, in a loop, in place of the music playing before.
    /// </summary>
    public void PlayMusic(string key)
    {
        if (musicKey != null && musicKey != key)
        {
            Stop(musicKey);
        }
        musicKey = key;
        AudioSource source = GetSource(key);
        source.loop = true;
        source.Play();
    }

    public void UnpauseMusic()
    {
        if (musicKey != null && !IsPlaying(musicKey))
        {
            GetSource(musicKey).Play();
        }
    }

    #endregion Music

    #region Private Methods

    private AudioSource GetSource(string key)
    {
        AudioSource source;
        if (!sources.TryGetValue(key, out source) || source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = FindClip(key);
            sources[key] = source;
        }
        source.mute = !IsSwitchOn(key);
        return source;
    }

    /// <summary>
    /// The clip named key; a key with no clip gets an empty one named after it, so it still plays (silent).
    /// </summary>
    private AudioClip FindClip(string key)
    {
        AudioClip clip = clips.Find(item => item != null && item.name == key);
        if (clip == null)
        {
            clip = AudioClip.Create(key, 1, 1, 44100, false);
            clips.Add(clip);
        }
        return clip;
    }

    private bool IsSwitchOn(string key)
    {
        AudioManager audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
        return key == musicKey ? audioManager.IsMusicEnabled : audioManager.IsSoundsEnabled;
    }

    private void AudioManager_OnSoundChanged(bool isEnabled)
    {
        foreach (KeyValuePair<string, AudioSource> pair in sources)
        {
            if (pair.Key != musicKey && pair.Value != null)
            {
                pair.Value.mute = !isEnabled;
            }
        }
    }

    private void AudioManager_OnMusicChanged(bool isEnabled)
    {
        AudioSource source;
        if (musicKey != null && sources.TryGetValue(musicKey, out source) && source != null)
        {
            source.mute = !isEnabled;
        }
    }

    #endregion Private Methods
}
