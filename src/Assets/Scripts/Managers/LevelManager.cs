using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds the game level and the character flying it: creates the character from its prefab with the
/// chosen skin, and gives the level's moving speed.
/// </summary>
public class LevelManager : SingletonMonoBehaviour<LevelManager>
{
    #region Serialized Fields

    /// <summary>
    /// Game level of the scene
    /// </summary>
    [SerializeField]
    private Level level;

    /// <summary>
    /// Prefab of the character (without skin)
    /// </summary>
    [SerializeField]
    private Character characterPrefab;

    /// <summary>
    /// Speed of the level in units per second at normal speed
    /// </summary>
    [SerializeField]
    private float levelSpeed = 5f;

    /// <summary>
    /// Sound key of the in-game music
    /// </summary>
    [SerializeField]
    private string ingameMusicKey = "music_ingame";

    /// <summary>
    /// Seconds the in-game music takes to fade in
    /// </summary>
    [SerializeField]
    private float musicFadeDuration = 1f;

    #endregion Serialized Fields

    #region Fields

    private SkinSwitcher skinSwitcher;

    /// <summary>
    /// Music fade in, running while the music gets louder
    /// </summary>
    private Tweener musicVolumeTween;

    /// <summary>
    /// Source playing the in-game music
    /// </summary>
    private AudioSource musicSource;

    #endregion Fields

    #region Properties

    public Level Level
    {
        get { return level; }
    }

    /// <summary>
    /// Character on the level (null once it died, until the next one is created)
    /// </summary>
    public Character Character { get; private set; }

    public SkinSwitcher SkinSwitcher
    {
        get
        {
            if (skinSwitcher == null)
            {
                skinSwitcher = GetComponent<SkinSwitcher>();
            }

            return skinSwitcher;
        }
    }

    /// <summary>
    /// Multiplier of the level speed (1 normally, more with chilli, headstart or a long run)
    /// </summary>
    public float SpeedMultiplier { get; set; }

    /// <summary>
    /// Current speed of the level in units per second
    /// </summary>
    public float UpdateDeltaPostition
    {
        get { return levelSpeed * SpeedMultiplier; }
    }

    #endregion Properties

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
        SpeedMultiplier = 1f;
    }

    private void Start()
    {
        StartIngameMusic();
    }

    #endregion Unity Methods

    #region Public Methods

    /// <summary>
    /// Creates a new character (replacing the current one) with the skin of the current character id.
    /// </summary>
    public Character CreateCharacter()
    {
        StatisticsManager statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        CharacterType type = (CharacterType)Mathf.Max(0, statisticsManager.CurrentCharacterID);
        return CreateCharacter(type);
    }

    /// <summary>
    /// Makes the character of the given type the active one: it is stored as the player's character and
    /// the level's character is replaced by one with that skin.
    /// </summary>
    public void ChangeActiveSkin(CharacterType type)
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.LastCharacterID = (int)type;
        CreateCharacter(type);
    }

    /// <summary>
    /// Starts the in-game music with a fade in, unless it is already playing.
    /// </summary>
    public void StartIngameMusic()
    {
        SoundManager soundManager = SingletonMonoBehaviour<SoundManager>.Instance;
        if (soundManager.IsPlaying(ingameMusicKey))
        {
            return;
        }

        StopVolumeChange();
        soundManager.PlayMusic(ingameMusicKey);

        musicSource = FindMusicSource(soundManager);
        if (musicSource != null && musicFadeDuration > 0f)
        {
            AudioSource source = musicSource;
            source.volume = 0f;
            musicVolumeTween = DOTween.To(() => source.volume, volume => source.volume = volume, 1f, musicFadeDuration);
            musicVolumeTween.OnComplete(() => musicVolumeTween = null);
        }
    }

    /// <summary>
    /// Stops a running music fade and leaves the music at full volume.
    /// </summary>
    public void StopVolumeChange()
    {
        if (musicVolumeTween != null)
        {
            musicVolumeTween.Kill();
            musicVolumeTween = null;
        }

        if (musicSource != null)
        {
            musicSource.volume = 1f;
        }
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// The SoundManager's source of the in-game music (its clip is named after the key).
    /// </summary>
    private AudioSource FindMusicSource(SoundManager soundManager)
    {
        foreach (AudioSource source in soundManager.GetComponentsInChildren<AudioSource>())
        {
            if (source.clip != null && source.clip.name == ingameMusicKey)
            {
                return source;
            }
        }

        return null;
    }

    private Character CreateCharacter(CharacterType type)
    {
        if (Character != null)
        {
            Destroy(Character.gameObject);
        }

        if (SkinSwitcher.GetSkinWithType(type) == null && SkinSwitcher.SkinData.Length > 0)
        {
            type = SkinSwitcher.SkinData[0].characterType;
        }

        Character = Instantiate(characterPrefab);
        Character.Type = type;
        level.Character = Character;
        SkinSwitcher.SetSkinWithType(type);

        return Character;
    }

    #endregion Private Methods
}
