/*
 * Drives the player character in a Unity runner: vertical flight by acceleration forces, pickup
 * effects, shield collisions and death. Outside code steps the physics through UpdateFlyUp and
 * UpdatePhysics, and flips flight direction with CharacterUp and CharachterDown. Collisions arrive
 * in OnTriggerEnter, which updates the StatisticsManager singleton and starts the shield, cheese
 * or chilli effects. Update then counts those effects down, driven by the singleton's
 * IsShieldActive, IsCheeseActive and IsChilliActive flags. Start records the original movement
 * values that SetDefaultSettings later restores, so no effect may end before Start has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class Character : MonoBehaviour
{
    #region  Serialized Fields
    /// <summary>
    /// Serialized tuning values and scene references, assigned in the Inspector.
    /// </summary>
    [SerializeField]
    private AnimationCurve animationCurve;

    [SerializeField]
    private Rigidbody characterRigidbody;

    /// <summary>
    /// Raw force factors. The MoveUpFactor and MoveDownFactor properties multiply them by 60 before
    /// use.
    /// </summary>
    [SerializeField]
    private float moveUpFactor;

    [SerializeField]
    private float moveDownFactor;

    /// <summary>
    /// Velocity thresholds. Upward force stops above moveUpVelocityLimit, and downward force stops
    /// below moveDownVelocityLimit, both scaled by InvertedTimeScaleFactor.
    /// </summary>
    [SerializeField]
    private float moveUpVelocityLimit;

    [SerializeField]
    private float moveDownVelocityLimit;

    [SerializeField]
    private float lineRenderTurnOnDelay;

    [SerializeField]
    private TweenPosition appearTweener;

    [SerializeField]
    private TweenPosition moveTweener;

    [SerializeField]
    private float emissionPercentFlyUp;

    [SerializeField]
    private float emissionPercentFlyDown;

    [SerializeField]
    private Collider deathCollider;

    /// <summary>
    /// Enabled only for the short window after a shield explosion, and disabled again by
    /// OnDelayShieldDeactivation.
    /// </summary>
    [SerializeField]
    private Collider bouncingCollider;
    [SerializeField]
    private ParticleSystem headStartParticles;
    #endregion

    #region PickUps Field
    [SerializeField]
    private GameObject doubleCandy;
    #endregion

    #region Constants

    /// <summary>
    /// Radius of the Physics.OverlapSphere that clears obstacles when the shield absorbs a hit.
    /// </summary>
    private const int explosionRadius = 5;
    /// <summary>
    /// Both the scheduler delay before the shield turns off after an explosion and the time added
    /// to the shield countdown.
    /// </summary>
    private const float invencibleExtraTimeAfterShieldExplosion = 0.5f;
    private const float cheeseFatness = 0.1f;
    /// <summary>
    /// Half-cycle of the shield blink: Mathf.PingPong over 0.1 s gives a full fade in and out every
    /// 0.2 s.
    /// </summary>
    private const float shieldBlinkPeriod = 0.1f;
    #endregion



    #region  Private Fields
    private GameObject candyClone;

    private Transform cachedTransform;

    private Animator cachedAnimator;

    /// <summary>
    /// Set by Die, so later trigger callbacks in the same frame are ignored.
    /// </summary>
    private bool isCharacterDestroyed;

    /// <summary>
    /// Set by StopTweeners. The next UpdatePhysics then sets isMoveTweenerRemoved, which lets
    /// CharacterFly apply upward force and ends TimedMoveUpdate.
    /// </summary>
    private bool isMoveTweenerNeedToBeRemoved;

    private bool isMoveTweenerRemoved;

    private bool isChilliActive;

    private bool isCheeseActive;

    private ParticleSystem[] effects;

    private float defaultEmissionCount;

    private bool isPermanentSoundPlaying;

    private bool isCharacterFly;

    public SkinComponent skinComponent;

    private GameObject[] touchesOld;

    /// <summary>
    /// Last sampled y position and its change, used by TimedMoveUpdate to detect when the vertical
    /// direction reverses.
    /// </summary>
    private float previousDeltaY;

    private float previousY;

    /// <summary>
    /// Remaining shield time in seconds, counted down by ShieldManagerMethod while the shield flag
    /// is set.
    /// </summary>
    private float timeLeftLocal;


    /// <summary>
    /// Fixed physics step at normal speed. The TimeScale setter scales it along with
    /// Time.timeScale.
    /// </summary>
    private const float FIXED_TIME_STEP = 0.02f;
    private const float easeTime = 0.3f;
    private const float chilliEffectZ = 0.8f;

    [SerializeField]
    private float speedFactorMultiplier;

    /// <summary>
    /// Seconds accumulated toward the next speed increment in UpdateSpeed. It is saved when chilli
    /// starts and restored by SetDefaultSettings.
    /// </summary>
    private float speedTimer;
    private float originalSpeedTimer;

    /// <summary>
    /// Copies of the serialized movement values taken in Start, written back by SetDefaultSettings
    /// when an effect ends.
    /// </summary>
    private float originalMoveUpFactor;
    private float originalMoveDownFactor;


    private float originalMoveUpVelocityLimit;
    private float originalMoveDownVelocityLimit;


    /// <summary>
    /// The same colour, at alpha 100 and at alpha 0. ShieldManagerMethod lerps between them to make
    /// the shield blink.
    /// </summary>
    private readonly Color32 shieldColor = new Color32(0, 255, 255, 100);
    private readonly Color32 shieldTransparentColor = new Color32(0, 255, 255, 0);

    private int reservedTouchId = -1;
    private List<GameObject> touchList = new List<GameObject>();

    [SerializeField]
    private int scoreIncreasingPoint = 500;
    [SerializeField]
    private float addSpeed = 0.001f;

    private readonly Color32 cheeseTintColor = new Color32(117, 182, 100, 255);
    private readonly Color32 chilliColor = new Color32(246, 69, 69, 255);

    /// <summary>
    /// Effect countdowns, initialised from the online settings. They are reset to the full duration
    /// on each activation or repeated pickup.
    /// </summary>
    private float cheeseTime = OnlineSettingsManager.Settings.CheeseTime;
    private float chilliTime = OnlineSettingsManager.Settings.ChilliTime;
    private const float increasePeriod = 1f;

    private ParticleSystem evil, chilli;
    private Animator evilTrail;
    private SkinnedMeshRenderer[] renderers;
    private const float originalSpeedFactorMultiplier = 1f;
    /// <summary>
    /// Last speed multiplier reached by UpdateSpeed. SetDefaultSettings writes it back to
    /// LevelManager after an effect ends.
    /// </summary>
    private float speedMultiplier = originalSpeedFactorMultiplier;

    #endregion

    #region  Public Fields

    /// <summary>
    /// Animator parameter names set by CharacterUp, CharachterDown and the headstart methods.
    /// </summary>
    public static string IS_FLY_UP = "IsFlyUp";

    public static string IS_FLY_DOWN = "IsFlyDown";

    public static string IS_FLY_ENABLE = "IsFlyingEnable";
    public static string IS_IN_SHOP = "IsInShop";
    /// <summary>
    /// Id of the timed callback removed from moveTweener in OnDisable and StopTweeners.
    /// </summary>
    public static string TWEEN_CALLBACK_ID = "MoveCB";

    #endregion

    #region  Events Methods

    /// <summary>
    /// Raised at the end of Die. It is not raised for shielded collisions.
    /// </summary>
    public static event Action OnTriggerBlock;
    /// <summary>
    /// Raised by TimedMoveUpdate with true when movement turns upward and false when it turns
    /// downward.
    /// </summary>
    public static event Action<bool> OnTweenMoveVerticalSwitch;

    #endregion

    #region  Properties

    /// <summary>
    /// Setting this also sets Time.fixedDeltaTime to 0.02 × value, so physics steps shrink with
    /// slow motion. For example, 0.5 gives a step of 0.01.
    /// </summary>
    public float TimeScale
    {
        get
        {
            return Time.timeScale;
        }
        set
        {
             Time.timeScale = value;
             Time.fixedDeltaTime = FIXED_TIME_STEP * value;
        }
    }

    public bool IsCharacterFly
    {
        get
        {
            return isCharacterFly;
        }
    }

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = gameObject.transform;
            }

            return cachedTransform;
        }
    }

    public bool IsCharacterAppeared
    {
        get;
        set;
    }

    public bool IsEnableInputAndPhisics
    {
        get;
        set;
    }

    public ParticleSystem HeadStartParticles
    {
        get
        {
            return headStartParticles;
        }
    }

    /// <summary>
    /// Starts or stops the skin's looping sound only when the value actually changes, so repeated
    /// assignments do not restart it.
    /// </summary>
    public bool IsPermanentSoundPlaying
    {
        get
        {
            return this.isPermanentSoundPlaying;
        }
        set
        {
            if (this.isPermanentSoundPlaying != value)
            {
                this.isPermanentSoundPlaying = value;

                if (this.isPermanentSoundPlaying)
                {
                    this.SkinComponent.PlayPermanentSound();
                }
                else
                {
                    this.SkinComponent.StopPermanentSound();
                }
            }
        }
    }

    private Rigidbody Body
    {
        get
        {
            return characterRigidbody;
        }
    }

    public CharacterType Type
    {
        get;
        set;
    }

    /// <summary>
    /// Picks the child Animator that has an avatar; if several do, the last one found wins. If none
    /// does, it stays null and the search repeats on every access.
    /// </summary>
    private Animator CachedAnimator
    {
        get
        {
            if (cachedAnimator == null)
            {
                var animators = GetComponentsInChildren<Animator>();

                foreach (Animator animator in animators)
                {
                    if (animator.avatar != null)
                    {
                        cachedAnimator = animator;
                    }
                }
            }

            return cachedAnimator;
        }
    }

    /// <summary>
    /// Depends on a fixed child hierarchy (child 1, then 0, then 0). On first access it also
    /// records the emission rate of the first particle system found.
    /// </summary>
    private ParticleSystem[] Effects
    {
        get
        {
            if (effects == null)
            {
                effects = transform.GetChild(1).GetChild(0).GetChild(0).GetComponentsInChildren<ParticleSystem>();
                defaultEmissionCount = effects[0].emission.rate.constant;
            }
            return effects;
        }
    }

    private SkinComponent SkinComponent
    {
        get
        {
            if (this.skinComponent == null)
            {
                this.skinComponent = GetComponentInChildren<SkinComponent>();
            }

            return this.skinComponent;
        }
    }

    /// <summary>
    /// Scales the raw factors by 60. For example, a moveDownFactor of 0.5 yields a force factor of
    /// 30.
    /// </summary>
    private float MoveDownFactor
    {
        get
        {
            return moveDownFactor * 60;
        }
    }

    private float MoveUpFactor
    {
        get
        {
            return moveUpFactor * 60;
        }
    }
    #endregion  

    #region Private methods 

    /// <summary>
    /// Keyed by the Pickup object's name. Fruit and coin pickups also raise the per-character sweet
    /// item count. Shield, cheese and chilli raise only their own counter, and unknown names change
    /// no counters.
    /// </summary>
    private void RegisterStatisticsFromPickup(string pickupName)
    {
        LastPickupTaken(pickupName);
        switch (pickupName)
        {
            case "Score2Block":
                SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpGrapes++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGrapes++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentEachCharacerSweetItems +=1;
                break;
            case "Score1Block":
                SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpStrawberries++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.TotalStrawberries++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentEachCharacerSweetItems += 1;
                break;
            case "Score3Block":
                SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpPineapples++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.TotalPineApples++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentEachCharacerSweetItems +=1;
                break;
            case "CoinBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpCandies++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.TotalCandies++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentEachCharacerSweetItems += 1;
                break;
            case "ShieldPickup":
                SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpShield++;
                break;
            case "EvilCheeseBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpCheese++;
                break;
            case "ChilliBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpChili++;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rebuilds lastPickupTaken as nine zeros and sets one slot to 1, so at most one entry is ever
    /// set. A name outside the switch leaves every slot zero.
    /// </summary>
    private void LastPickupTaken(string pickupname)
    {
        ResetLastPickup();
        switch (pickupname)
        {
            case "CoinBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[0] = 1;
                break;
            case "Score1Block":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[1] = 1;
                break;
            case "Score2Block":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[2] = 1;
                break;
            case "Score3Block":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[3] = 1;
                break;
            case "ShieldPickup":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[4] = 1;
                break;
            case "EvilCheeseBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[5] = 1;
                break;
            case "ChilliBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[6] = 1;
                break;
            case "ReviveBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[7] = 1;
                break;
            case "HeadstartBlock":
                SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[8] = 1;
                break;

        }
    }

    private void ResetLastPickup()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken = new int[9];
    }

    /// <summary>
    /// Each enable starts a new TimedMoveUpdate coroutine and clears the tween and destruction
    /// flags.
    /// </summary>
    private void OnEnable()
    {
        GameManager.OnGamePause += GameManager_OnGamePause;
      
       StartCoroutine(TimedMoveUpdate());

        previousDeltaY = previousY = 0f;

        isMoveTweenerNeedToBeRemoved = false;

        isMoveTweenerRemoved = false;

        isCharacterDestroyed = false;

        // The sound state is applied through the scheduler with zero delay, not set directly here,
        // and follows whether the game is paused.
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
            {
                this.IsPermanentSoundPlaying = SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState != GameState.Pause;
}, 0f);
    }

    private void OnDisable()
    {
        // Unsubscribes from pause events and removes the tween callback, so a disabled character
        // receives no further callbacks.
        GameManager.OnGamePause -= GameManager_OnGamePause;
        moveTweener.RemoveTimedCallback(TWEEN_CALLBACK_ID);
        this.IsPermanentSoundPlaying = false;
        this.SkinComponent.StopFlySounds();
    }

  

    private void Start()
    {
        // Renderers must be cached before any tint. The effect instances are created here, once
        // per character.
        renderers = this.SkinComponent.Rend;
        InitializeCharacter();
        CreateCheeseEffectPrefab();
        CreateChilliEffectPrefab();
        timeLeftLocal = OnlineSettingsManager.Settings.ShieldPickupDuration;
        originalMoveDownFactor = moveDownFactor;
        originalMoveUpFactor = moveUpFactor;
        originalMoveDownVelocityLimit = moveDownVelocityLimit;
        originalMoveUpVelocityLimit = moveUpVelocityLimit;
    }

    /// <summary>
    /// Ticks the active timed effects in a fixed order (shield, cheese, chilli), then applies the
    /// score-based speed ramp.
    /// </summary>
    private void Update()
    {
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsShieldActive)
        {
            ShieldManagerMethod();
        }
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsCheeseActive)
        {
            UpdateCheeseSettings();
        }
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive)
        {
            UpdateChilliSettings();
        }
        UpdateSpeed();
    }

    /// <summary>
    /// Called externally with a time step. Upward force is applied only while the fly flag set by
    /// CharacterUp is on and the game is not paused.
    /// </summary>
    public void UpdateFlyUp(float deltaTime)
    {
        if (isCharacterFly && SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState != GameState.Pause)
        {
            CharacterFly(deltaTime);
        }
    }

    /// <summary>
    /// Converts a pending tween removal into the removed state. It then pulls the body down while
    /// its vertical velocity is still at or above the scaled down limit.
    /// </summary>
    public void UpdatePhysics(float deltaTime)
    {
        if (isMoveTweenerNeedToBeRemoved)
        {
            isMoveTweenerRemoved = true;
        }

        if (IsEnableInputAndPhisics)
        {
            if (Body.velocity.y >= moveDownVelocityLimit * InvertedTimeScaleFactor)
            {
                Body.AddForce(Vector3.down * MoveDownFactor * deltaTime * InvertedTimeScaleFactor, ForceMode.Acceleration);
            }
        }
    }

    /// <summary>
    /// Ratio of the normal fixed step to the current one. After TimeScale = 0.5, fixedDeltaTime is
    /// 0.01, so the factor is 2 and forces and limits double. BulletTime changes only
    /// Time.timeScale, so it leaves this factor unchanged.
    /// </summary>
    private float InvertedTimeScaleFactor
    {
        get
        {
            return FIXED_TIME_STEP / Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Branch order matters. Pickups are always collected, even with a shield. Other hits are
    /// absorbed by an active shield, shown as tutorial hints while the tutorial is active, and
    /// otherwise kill the character.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!isCharacterDestroyed)
        {
            var otherBlock = other.GetComponentInParent<ChunkPrefabLink>();
            var otherPickUp = other.GetComponentInParent<Pickup>();

            if (otherBlock.ComponentType == LevelComponentType.pickup ||
                otherBlock.ComponentType == LevelComponentType.candyChunk)
            {
                RegisterStatisticsFromPickup(otherPickUp.name);
                
                 (otherBlock as PickupChunkPrefabLink).GetReward();

                Pickup pickup = (otherBlock as PickupChunkPrefabLink).GetPickup();

                if (!SingletonMonoBehaviour<StatisticsManager>.Instance.MustBeCoinSpawned)
                {
                    pickup.ParticlesOnCatch.Play();
                }
                    
                SingletonMonoBehaviour<MissionManager>.Instance.Evaluate();

                // A shield pickup while a shield is already on cancels the pending deactivation,
                // disables the bounce collider, refills the timer and shows the effect again. It
                // leaves the active flag untouched.
                if (pickup.ComponentType == LevelComponentType.shieldPickup)
                {
                    if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsShieldActive)
                    {
                        SingletonMonoBehaviour<Scheduler>.Instance.UnscheduleMethod(this, OnDelayShieldDeactivation);
                        this.bouncingCollider.enabled = false;
                        timeLeftLocal = OnlineSettingsManager.Settings.ShieldPickupDuration;
                        this.ShieldEffectActivation();
                    }
                    else
                    {
                        timeLeftLocal = OnlineSettingsManager.Settings.ShieldPickupDuration;
                        ActivateShield();
                    }
                }
                else if (pickup.ComponentType == LevelComponentType.evilCheesePickup)
                {
                    if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsCheeseActive)
                    {
                        this.cheeseTime = OnlineSettingsManager.Settings.CheeseTime;
                    }
                    else if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive)
                    {
                        DeactiveChilliEffect();
                        SetCheeseSettings();
                    }
                    else
                    {
                        SetCheeseSettings();
                    }
                   
                }
                else if (otherPickUp.ComponentType == LevelComponentType.chiliPickup)
                {
                    if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive)
                    {
                        this.chilliTime = OnlineSettingsManager.Settings.ChilliTime;
                    }
                    else if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsCheeseActive)
                    {
                        UntintPlayer();
                        DeactiveEvilCheese();
                        SetChiliSettings();
                    }
                    else
                    {
                        SetChiliSettings();
                    }
                }
                else if (pickup.ComponentType == LevelComponentType.coinPickup)
                {
                    DisplydoubleCandy(pickup);
                        
                }

            }
            else if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsShieldActive)
            {
                if (otherBlock.ComponentType == LevelComponentType.obstacles)
                {
                    ObstacleShieldInteraction(otherBlock);
                }
                if (otherBlock.ComponentType == LevelComponentType.topBlock || otherBlock.ComponentType == LevelComponentType.bottomBlock)
                {
                    TopAndBottomShieldInteraction();
                }
            }
            else if (SingletonMonoBehaviour<GameManager>.Instance.Tutorial.IsActive)
            {                
                SingletonMonoBehaviour<GameManager>.Instance.Tutorial.Show(otherBlock.ComponentType == LevelComponentType.topBlock);
            }
            else
            {
                Die(otherBlock, other);
            }
        }
    }

    /// <summary>
    /// Only when double candies are active: a copy of doubleCandy moves from the pickup toward +0.5
    /// x and +1.5 y (at z 0) over 0.5 s, then is destroyed.
    /// </summary>
    private void DisplydoubleCandy(Pickup pickUp)
    {
        if(SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCandiesActive)
        {
            GameObject DCandy = Instantiate<GameObject>(doubleCandy);
            DCandy.transform.position = pickUp.transform.position;
            DCandy.transform.rotation = Quaternion.identity;
            DCandy.transform.DOMove(new Vector3(pickUp.transform.position.x + 0.5f, pickUp.transform.position.y + 1.5f, 0.0f), 0.5f);
            Destroy(DCandy, 0.5f);
        }
    }

    /// <summary>
    /// Clears the cheese flag, asks the spawner to refresh pickup chunks and restores the saved
    /// movement values, which undoes the cheese moveDownFactor of 40. It then scales the skin back
    /// to 1 over 0.5 s, restores the usual fly effect for the skin type, moves the trail back to
    /// the LineRender layer and stops the particles.
    /// </summary>
    private void DeactiveEvilCheese()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsCheeseActive = false;
        SingletonMonoBehaviour<ChunkSpawner>.Instance.GetChunksForPickup();
        SetDefaultSettings();
        this.SkinComponent.transform.DOScale(Vector3.one, 0.5f);
        if(Type == CharacterType.Chilli)
        {
            this.SkinComponent.ChilliFlyUp.gameObject.SetActive(true);
        }
        else
        {
            this.SkinComponent.FX.SetActive(true);
        }
        DeactiveTrail(evil);
        evil.Stop();
    }

    /// <summary>
    /// Chilli counterpart of DeactiveEvilCheese. It restores the saved speed multiplier through
    /// SetDefaultSettings, and it does not untint the skin itself.
    /// </summary>
    private void DeactiveChilliEffect()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive = false;
        SingletonMonoBehaviour<ChunkSpawner>.Instance.GetChunksForPickup();
        SetDefaultSettings();
        chilli.Stop();
        this.SkinComponent.FX.SetActive(true);
    }
    /// <summary>
    /// Skipped during chilli, so the fixed 1.3 multiplier is not overwritten. Above the score
    /// threshold, once more than 1 s has accumulated and the multiplier is below the cap, it adds
    /// addSpeed. For example, with the defaults (500 points, +0.001), going from 1.0 to 1.1 takes
    /// 100 steps of just over a second each.
    /// </summary>
    private void UpdateSpeed()
    {
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive)
        {
            return;
        }
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.Score > scoreIncreasingPoint)
        {
            speedTimer += Time.deltaTime;
            if (SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier < speedFactorMultiplier && speedTimer > increasePeriod)
            {
                SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier += addSpeed;
                speedMultiplier = SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier;
                speedTimer = 0f;
            }
        }
    }

    /// <summary>
    /// The flag is set before TintPlayer because TintPlayer picks the colour from these flags. The
    /// current speed timer is saved so SetDefaultSettings can restore it when chilli ends.
    /// </summary>
    private void SetChiliSettings()
    {

        SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive = true;
        SingletonMonoBehaviour<ChunkSpawner>.Instance.GetChunksForPickup();
        this.SkinComponent.FX.SetActive(false);
        TintPlayer();
        chilli.Play();
        originalSpeedTimer = speedTimer;
        SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier = 1.3f;
        chilliTime = OnlineSettingsManager.Settings.ChilliTime;
    }

    /// <summary>
    /// Also sets the flag before tinting. The raw moveDownFactor of 40 becomes a force factor of
    /// 2400 through MoveDownFactor. The trail is moved out and back in, ending on the Character
    /// layer, and the cheese countdown is refilled.
    /// </summary>
    private void SetCheeseSettings()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsCheeseActive = true;
        SingletonMonoBehaviour<ChunkSpawner>.Instance.GetChunksForPickup();
        this.SkinComponent.transform.DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.5f);
        moveDownFactor = 40.0f;
        TintPlayer();
        if (Type == CharacterType.Chilli)
        {
            this.SkinComponent.ChilliFlyUp.gameObject.SetActive(false);
        }
        else
        {
            this.SkinComponent.FX.SetActive(false);
        }
        evilTrail.SetBool(IS_FLY_UP, true);
        DeactiveTrail(evil);
        ActiveTrail(evil);
        evil.Play();
        cheeseTime = OnlineSettingsManager.Settings.CheeseTime;
    }

    /// <summary>
    /// Counts down with scaled frame time while unpaused. Below 1 s the 2 s colour fade starts;
    /// below 0 the effect ends. For example, a 5 s chilli fades from 4 s elapsed and ends after 5
    /// s.
    /// </summary>
    private void UpdateChilliSettings()
    {
        if (!SingletonMonoBehaviour<GameManager>.Instance.IsGamePaused)
        {
            chilliTime -= Time.deltaTime;
            if(chilliTime < 1.0f)
            {
                UntintPlayer();

                if (chilliTime < 0.0f)
                {
                    UntintPlayer();
                    DeactiveChilliEffect();
                    SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Below 1 s remaining, the trail animator's fly flag is cleared. Below 0, the tint fades and
    /// the cheese effect is removed.
    /// </summary>
    private void UpdateCheeseSettings()
    {
        if (!SingletonMonoBehaviour<GameManager>.Instance.IsGamePaused)
        {
            cheeseTime -= Time.deltaTime;
            if (cheeseTime < 1.0f)
            {
                evilTrail.SetBool(IS_FLY_UP, false);

                if (cheeseTime < 0.0f)
                {
                    UntintPlayer();
                    DeactiveEvilCheese();
                }
            }
        }
    }

    /// <summary>
    /// Ghost and Pumpkin skins use material slot 1, and other skins use slot 0. DOKill stops a
    /// running untint fade on that slot so it cannot overwrite the new colour. If both flags were
    /// set, the chilli colour would be applied last.
    /// </summary>
    private void TintPlayer()
    {
        foreach (var item in renderers)
        {
            item.materials[Type == CharacterType.Ghost || Type == CharacterType.Pumpkin ? 1 : 0].DOKill();
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsCheeseActive)
            {
                if (Type == CharacterType.Ghost || Type == CharacterType.Pumpkin)
                {
                    item.materials[1].SetColor("_VertexColor", cheeseTintColor);
                }
                else
                {
                    item.materials[0].SetColor("_VertexColor", cheeseTintColor);
                    item.materials[0].SetFloat("_fatness", cheeseFatness);
                }
            }
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive)
            {
                if (Type == CharacterType.Ghost || Type == CharacterType.Pumpkin)
                {
                    item.materials[1].SetColor("_VertexColor", chilliColor);
                }
                else
                {
                    item.materials[0].SetColor("_VertexColor", chilliColor);
                }
            }
        }
    }

    /// <summary>
    /// Fades the vertex colour back to white over 2 s. Fatness is reset immediately, and only on
    /// slot 0.
    /// </summary>
    private void UntintPlayer()
    {
        foreach (var item in renderers)
        {
            if (Type == CharacterType.Ghost || Type == CharacterType.Pumpkin)
            {
                item.materials[1].DOColor(new Color32(255, 255, 255, 255), "_VertexColor", 2f);
            }
            else
            {
                item.materials[0].SetFloat("_fatness", 0f);
                item.materials[0].DOColor(new Color32(255, 255, 255, 255), "_VertexColor", 2f);
            }
        }
    }

    /// <summary>
    /// Writes back the values captured in Start and the last ramped speed multiplier. It undoes
    /// both cheese and chilli changes.
    /// </summary>
    private void SetDefaultSettings()
    {
        speedTimer = originalSpeedTimer;

        moveDownFactor = originalMoveDownFactor;

        moveUpFactor = originalMoveUpFactor;

        moveUpVelocityLimit = originalMoveUpVelocityLimit;

        moveDownVelocityLimit = originalMoveDownVelocityLimit;

        SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier = speedMultiplier;
    }

    /// <summary>
    /// Creates the cheese particle instance only once and parents it next to the skin FX at a fixed
    /// local offset. Its trail animator is cached and the trail starts hidden on the LineRender
    /// layer.
    /// </summary>
    private void CreateCheeseEffectPrefab()
    {
        if(evil == null)
        {
            evil = Instantiate<ParticleSystem>(this.SkinComponent.EvilcheeseEffect);
        }
        else
        {
            return;
        }
        evil.transform.SetParent(this.SkinComponent.FX.transform.parent);
        evil.transform.localPosition = new Vector3(0.0f, 0.2f, 0.77f);
        evil.transform.rotation = Quaternion.identity;
        evilTrail = evil.GetComponentInChildren<Animator>();
        DeactiveTrail(evil);
    }

    /// <summary>
    /// Creates the chilli particle instance only once, positioned like the cheese one but lower and
    /// at chilliEffectZ.
    /// </summary>
    private void CreateChilliEffectPrefab()
    {
        if(chilli == null)
        {
            chilli = Instantiate<ParticleSystem>(this.SkinComponent.ChilliEffectParticleSystem);
        }
        else
        {
            return;
        }
        chilli.transform.SetParent(this.SkinComponent.FX.transform.parent);
        chilli.transform.localPosition = new Vector3(0.0f, -0.3f, chilliEffectZ);
        chilli.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Clears both effect flags first, then runs both deactivations unconditionally. Each
    /// deactivation refreshes pickup chunks and restores the default settings again.
    /// </summary>
    private void ResetPickupsOnDeath()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsChilliActive = false;
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsCheeseActive = false;
        Destroy(candyClone);
        SetDefaultSettings();
        DeactiveChilliEffect();
        DeactiveEvilCheese();
        UntintPlayer();
    }

    /// <summary>
    /// Resets time through the TimeScale property, which also restores the fixed step. The
    /// multiplier is reset to 1 after ResetPickupsOnDeath, because that call writes back the ramped
    /// speed. It records death position, chunk and block for statistics, and plays the death effect
    /// for 3 s.
    /// </summary>
    public void Die(ChunkPrefabLink block, Collider other)
    {
        SetTimeScale(1.0f);
        ResetLastPickup();
        ResetPickupsOnDeath();
        SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier = originalSpeedFactorMultiplier;
        SingletonMonoBehaviour<StatisticsManager>.Instance.DeathPosition = CachedTransform.position.y;
        SingletonMonoBehaviour<StatisticsManager>.Instance.DeathChunk = other.GetComponentInParent<Chunk>().name;
        SingletonMonoBehaviour<StatisticsManager>.Instance.DeathChunkBlock = string.Format("{0}_{1}", block.name, block.CachedTransform.localPosition.x);
        SingletonMonoBehaviour<StatisticsManager>.Instance.NearDeathSession--;
        isCharacterDestroyed = true;
        this.IsPermanentSoundPlaying = false;
        var deathFX = SingletonMonoBehaviour<LevelManager>.Instance.SkinSwitcher.GetDeathFXWithType(this.Type);
        if(deathFX != null)
        {
            GameObject deathFx = Instantiate(deathFX);
            deathFx.transform.position = this.gameObject.transform.position;
            Destroy(deathFx, 3);
        }
        AudioManager.PlayAudioWithKey("death");
        // Unity destroys the object at the end of the frame, so the event below is still raised
        // from this instance.
        Destroy(gameObject);

        if (OnTriggerBlock != null)
        {
            OnTriggerBlock();
        }
    }

    /// <summary>
    /// The flag makes this run once: the callback is removed and the component destroyed only on
    /// the first call.
    /// </summary>
    public void StopTweeners()
    {
        if (moveTweener != null)
        {
            if (!isMoveTweenerNeedToBeRemoved)
            {
                moveTweener.RemoveTimedCallback(TWEEN_CALLBACK_ID);
                isMoveTweenerNeedToBeRemoved = true;
                Destroy(moveTweener);
            }           
        }
    }

    /// <summary>
    /// Effective only in the TapToStart and Game states. It sets the animator to fly up and raises
    /// the fly flag that UpdateFlyUp checks.
    /// </summary>
    public void CharacterUp()
    {
        if (CachedAnimator != null)
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.TapToStart ||
                SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Game)
            {             
                CachedAnimator.SetBool(IS_FLY_ENABLE, true);
                CachedAnimator.SetBool(IS_FLY_UP, true);
                CachedAnimator.SetBool(IS_FLY_DOWN, false);

                this.SkinComponent.FlyingUp();
                
                isCharacterFly = true;
            }           
        }
    }

    /// <summary>
    /// Upward force applies only after the move tween has been removed and while vertical velocity
    /// is at or below the scaled up limit.
    /// </summary>
    public void CharacterFly(float deltaTime)
    {
        if (Body.velocity.y <= moveUpVelocityLimit * InvertedTimeScaleFactor && isMoveTweenerRemoved)
        {   
            Body.AddForce(Vector3.up * MoveUpFactor * deltaTime * InvertedTimeScaleFactor, ForceMode.Acceleration);     
        }
    }

    /// <summary>
    /// Unlike CharacterUp, this has no game-state check.
    /// </summary>
    public void CharachterDown()
    {
        if (CachedAnimator != null)
        {         
            CachedAnimator.SetBool(IS_FLY_UP, false);
            CachedAnimator.SetBool(IS_FLY_DOWN, true);

            this.SkinComponent.FlyingDown();
       
            isCharacterFly = false;
        }
    }

    /// <summary>
    /// Enables or disables every child Animator, not only the cached one.
    /// </summary>
    public void StopAnimation(bool isStoped)
    {
        var animators = GetComponentsInChildren<Animator>();

        foreach (Animator animator in animators)
        {
            animator.enabled = !isStoped;
        }
    }

    /// <summary>
    /// Uses CachedAnimator without the null check done in CharacterUp.
    /// </summary>
    public void HeadstartAnimation()
    {
        CachedAnimator.SetBool(IS_FLY_ENABLE, true);
        CachedAnimator.SetBool(IS_FLY_UP, true);
        CachedAnimator.SetBool(IS_FLY_DOWN, false);

        this.SkinComponent.FlyingUp();
        this.SkinComponent.TurnOnTrails();
        this.SkinComponent.ActiveTrails();

        HeadStartParticles.Play();
    }

    /// <summary>
    /// Switches the animation to falling, stops the headstart particles and triggers slow motion.
    /// </summary>
    public void StopHeadstartAnimation()
    {
        CachedAnimator.SetBool(IS_FLY_UP, false);
        CachedAnimator.SetBool(IS_FLY_DOWN, true);

        this.SkinComponent.FlyingDown();

        HeadStartParticles.Stop();

        BulletTime();
    }

    public void ResetBoost()
    {
        this.SkinComponent.ResetBoost();
    }

    public void SetDeathColliderEnabled(bool enabled)
    {
        deathCollider.enabled = enabled;
    }

    public Collider GetBouncingCollider()
    {
        return bouncingCollider;
    }

    /// <summary>
    /// Moves the Trail child to the LineRender layer. ActiveTrail below moves it to the Character
    /// layer.
    /// </summary>
    private void DeactiveTrail(ParticleSystem p)
    {
        var trails = p.GetComponentInChildren<Trail>();
        trails.gameObject.layer = LayerMask.NameToLayer("LineRender");
    }

    private void ActiveTrail(ParticleSystem p)
    {
        var trails = p.GetComponentInChildren<Trail>();
        trails.gameObject.layer = LayerMask.NameToLayer("Character");
    }

    /// <summary>
    /// Sets the global shield flag, which makes Update run ShieldManagerMethod, and shows the
    /// shield effect.
    /// </summary>
    public void ActivateShield()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsShieldActive = true;
        this.SkinComponent.ShieldEffect.SetActive(true);
    }

    private void ShieldEffectActivation()
    {
        this.SkinComponent.ShieldEffect.SetActive(true);
    }
    private void DeActivateShield()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsShieldActive = false;
        timeLeftLocal = 0f;
    }
    /// <summary>
    /// Slows time and hides the hit obstacle plus every obstacle chunk within the radius. It
    /// enables the bounce collider and hides the shield effect. It then schedules deactivation
    /// after 0.5 and adds the same 0.5 s to the countdown.
    /// </summary>
    private void ObstacleShieldInteraction(ChunkPrefabLink block)
    {
        BulletTime();
        Collider[] hitColliders = Physics.OverlapSphere(CachedTransform.position, explosionRadius);
        this.SkinComponent.ShieldExplosion.Play();
        AudioManager.PlayAudioWithKey("death2");
        block.Clone.SetActive(false);

        for (int i = 0; i < hitColliders.Length; i++)
        {
            var chunkPrefabLink = hitColliders[i].GetComponentInParent<ChunkPrefabLink>();
            if (chunkPrefabLink != null && chunkPrefabLink.ComponentType == LevelComponentType.obstacles)
            {
                chunkPrefabLink.Clone.SetActive(false);
            }
        }

        this.bouncingCollider.enabled = true;

        this.SkinComponent.ShieldEffect.SetActive(false);

        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, OnDelayShieldDeactivation, invencibleExtraTimeAfterShieldExplosion);

        timeLeftLocal += invencibleExtraTimeAfterShieldExplosion;
      
    }

  
    /// <summary>
    /// Ends the post-explosion window: disables the bounce collider and clears the shield flag and
    /// timer.
    /// </summary>
    private void OnDelayShieldDeactivation()
    {
        bouncingCollider.enabled = false;
        DeActivateShield();
    }

    /// <summary>
    /// Same as the obstacle case, except the hit block itself is not hidden and the medium
    /// explosion plays.
    /// </summary>
    private void TopAndBottomShieldInteraction()
    {
        BulletTime();
        Collider[] hitColliders = Physics.OverlapSphere(CachedTransform.position, explosionRadius);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            var chunkPrefabLink = hitColliders[i].GetComponentInParent<ChunkPrefabLink>();
            if (chunkPrefabLink != null && chunkPrefabLink.ComponentType == LevelComponentType.obstacles)
            {
                chunkPrefabLink.Clone.SetActive(false);
            }
        }
        
        this.bouncingCollider.enabled = true;

        this.SkinComponent.ShieldMediumExplosion.Play();

        AudioManager.PlayAudioWithKey("death2");

        this.SkinComponent.ShieldEffect.SetActive(false);

        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, OnDelayShieldDeactivation, invencibleExtraTimeAfterShieldExplosion);

        timeLeftLocal += invencibleExtraTimeAfterShieldExplosion;
    }

    /// <summary>
    /// Places the character at (-4.5, 0, 0) at rest. When paused, it skips the appear tween and
    /// stops the move tween. Otherwise, once the tween finishes, it turns trails on after
    /// lineRenderTurnOnDelay. It then either starts the move tween or, when input is already
    /// enabled, marks the tween removed so CharacterFly works at once.
    /// </summary>
    private void InitializeCharacter()
    {
        IsCharacterAppeared = false;

        transform.position = new Vector3(-4.5f, 0, 0);

        transform.eulerAngles = Vector3.zero;

        Body.velocity = Vector3.zero;

        Body.angularVelocity = Vector3.zero;

        if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Pause)
        {
            appearTweener.SetEndStateImmediately();

            this.IsPermanentSoundPlaying = false;

            StopTweeners();
        }
        else
        {
            appearTweener.enabled = true;
            appearTweener.AddOnFinishedDelegate(tw =>
                {
                    IsCharacterAppeared = true;

                    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
                    {
                        this.SkinComponent.TurnOnTrails();
                        this.SkinComponent.ActiveTrails();
                    }, lineRenderTurnOnDelay);

                    if (!IsEnableInputAndPhisics)
                    {
                        if (moveTweener != null)
                        {
                            moveTweener.enabled = true;
                        }           
                    }
                    else
                    {
                        isMoveTweenerRemoved = true;
                    }
                });
        }
        // Ingame music restarts only when arriving from the Result state.
        if (SingletonMonoBehaviour<GameManager>.Instance.PreviousGameState == GameState.Result)
        {
            SingletonMonoBehaviour<LevelManager>.Instance.StartIngameMusic();
        }
    }

    /// <summary>
    /// Runs while unpaused. The colour is set on the shared material, so every renderer using it
    /// changes. In the last 2 s it blinks. Below 0 it hides the effect, plays the small explosion,
    /// clears the flag and refills the timer for the next pickup.
    /// </summary>
    private void ShieldManagerMethod()
    {
        if (!SingletonMonoBehaviour<GameManager>.Instance.IsGamePaused)
        {
            timeLeftLocal -= Time.deltaTime;
            Renderer effectRenderer = this.SkinComponent.ShieldEffect.GetComponentInChildren<Renderer>();
            effectRenderer.sharedMaterial.color = shieldColor;
            // PingPong over 0.1 divided by 0.1 gives 0 to 1 and back. For example, at Time.time
            // 0.15 this gives 0.5, halfway to transparent.
            float timeChange = Mathf.PingPong(Time.time, shieldBlinkPeriod) / shieldBlinkPeriod;

            if (timeLeftLocal < 2f)
            {
                effectRenderer.sharedMaterial.color = Color32.Lerp(shieldColor, shieldTransparentColor, timeChange);

                if (timeLeftLocal < 0f)
                {
                    this.SkinComponent.ShieldEffect.SetActive(false);

                    this.SkinComponent.ShieldSmallExplosion.Play();

                    SingletonMonoBehaviour<StatisticsManager>.Instance.IsShieldActive = false;

                    timeLeftLocal = OnlineSettingsManager.Settings.ShieldPickupDuration;
                }
            }
        }
    }

    /// <summary>
    /// Tweens Time.timeScale to 0.5 over 0.3 s on an update that ignores time scale. After a
    /// scheduled 0.5 delay it tweens back to 1 and sets exactly 1 on completion.
    /// Time.fixedDeltaTime is not changed.
    /// </summary>
    private void BulletTime()
    {
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.5f, easeTime).SetEase(Ease.InQuad).SetUpdate(true);

        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
        {
            
            DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, easeTime).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
                    {
                        Time.timeScale = 1.0f;
                    });
        }, 0.5f);
    }

    private void SetTimeScale(float scale)
    {
        TimeScale = scale;
    }

    /// <summary>
    /// On pause, the body's velocities are zeroed through the scheduler with zero delay. Unpausing
    /// does nothing here.
    /// </summary>
    private void GameManager_OnGamePause(bool isPaused)
    {
        if (isPaused)
        {
           SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
            {
                Body.velocity = Vector3.zero;

                Body.angularVelocity = Vector3.zero;
            },0.0f);
        }
    }

    /// <summary>
    /// Samples y every 0.05 s of scaled time until the move tween is removed. For example, a
    /// previous change of -0.1 followed by +0.2 raises the event with true. Since both values start
    /// at 0, the first upward sample also raises true.
    /// </summary>
    IEnumerator TimedMoveUpdate()
    {
        while (!isMoveTweenerRemoved)
        {
            yield return new WaitForSeconds(0.05f);
           
            float currentY = transform.position.y;
           
            float currentDeltaY = currentY - previousY;

           
            if (previousDeltaY <= 0.0f && currentDeltaY > 0.0f)
            {
                if (OnTweenMoveVerticalSwitch != null)
                {
                    OnTweenMoveVerticalSwitch(true);
                }
            }
            else if (previousDeltaY > 0.0f && currentDeltaY <= 0.0f)
            {
                if (OnTweenMoveVerticalSwitch != null)
                {
                    OnTweenMoveVerticalSwitch(false);
                }
            }

            previousY = currentY;
            previousDeltaY = currentDeltaY;
        }
    }
    #endregion
}
