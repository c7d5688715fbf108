/*
 * Chooses, spawns and rewards one collectible in a level chunk. Awake runs PickUpRegulation, which
 * uses the static pickupCount shared by all instances to decide whether this slot shows anything
 * and whether it must be a coin. The Prefab getter then picks the type once and looks up its
 * prefab. Spawn resets and animates the pooled clone, and GetReward pays out by type and hides it.
 */
using UnityEngine;
using DG.Tweening;

public class PickupChunkPrefabLink : ChunkPrefabLink
{
    /// <summary>
    /// Order matters: a type's position is added to Pickup_score1 to find its component type, and a
    /// weight index is cast straight to this enum.
    /// </summary>
    public enum PickableType
    {
        score1,
        score2,
        score3,
        coin,
        headstart,
        revive,
        shield,
        evilCheese,
        chilli,
    }
    private const int score1 = 1;
    private const int score2 = 5;
    private const int score3 = 10;

    private int[] PickableWeights = new int[] { 40, 20, 10, 40, 4, 4, 100000, 10 };
    private bool mustBeCandy = false;
    private bool mustBeOnBoard = false;
    private int onBoardItem = 0;
    /// <summary>
    /// Shared by every instance; counts down forced-coin slots and is reset to MIN_PICKUP_COUNT
    /// afterwards.
    /// </summary>
    private static int pickupCount = 3;
    private static PickableType lastFruitType;
    private PickableType currentPickup;
    private static int _totalWeight;
    /// <summary>
    /// Sum of the online weights, kept in a static once non-zero; a zero sum is recomputed on every
    /// read.
    /// </summary>
    private int TotalWeight
    {
        get
        {
            if (_totalWeight == 0)
                for (int i = 0; i < OnlineSettingsManager.Settings.PickableWeights.Length; i++)
                {
                    _totalWeight += OnlineSettingsManager.Settings.PickableWeights[i];
                }
            return _totalWeight;
        }
    }
    private PickableType fruiType;
    private bool shouldBeActive = false;
    private const int MIN_PICKUP_COUNT = 3;

    /// <summary>
    /// The first read picks fruiType, so GetReward relies on Prefab having been read. For example
    /// coin, at position 3, maps to Pickup_score1 plus 3.
    /// </summary>
    public override GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {

                fruiType = GetRandomType();
                LevelComponentType levelComponentType = (LevelComponentType)((int)LevelComponentType.Pickup_score1 + (int)fruiType);
                LevelComponent prefabFruit = SingletonMonoBehaviour<LevelComponentsDataManager>.Instance.GetLevelPickupsByType(levelComponentType);
                if (prefabFruit != null)
                {
                    prefab = prefabFruit.gameObject;
                }
                else
                {
                    CustomDebug.LogError("LevelUnlockContent : Missing prefab : " + ComponentType);
                }
                lastFruitType = fruiType;
            }
            return prefab;
        }
        set
        {
            prefab = value;
            // A prefab assigned directly skips the random pick and takes componentType from its
            // LevelComponent.
            if (prefab != null)
            {
                componentType = prefab.GetComponent<LevelComponent>().ComponentType;
            }
        }
    }
    void Awake()
    {
        PickUpRegulation();
    }

    /// <summary>
    /// Trace from pickupCount 3 with no pending coin: the first three instances each decrement it,
    /// become active forced coins and return early; the fourth finds 0, gets a 50% chance to show
    /// and resets the count to 3. A pending coin in the statistics forces an active coin and resets
    /// the count.
    /// </summary>
    private void PickUpRegulation()
    {
        if (pickupCount > 0 && !SingletonMonoBehaviour<StatisticsManager>.Instance.MustBeCoinSpawned)
        {
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.Level < 7)
            {
                // Onboarding needs a level below 7, an incomplete saved mission, and the first
                // slot of a cycle.
                if (SingletonMonoBehaviour<MissionManager>.Instance.SavedMission != null && !SingletonMonoBehaviour<MissionManager>.Instance.SavedMission.IsComplete && pickupCount == MIN_PICKUP_COUNT)
                {
                    mustBeOnBoard = true;
                    onBoardItem = SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount;
                }
            }
            else
            {
                onBoardItem = 7;
            }
            pickupCount--;
            shouldBeActive = true;
            mustBeCandy = true;
        }

        if (SingletonMonoBehaviour<StatisticsManager>.Instance.MustBeCoinSpawned)
        {
            shouldBeActive = true;
            mustBeCandy = true;
            pickupCount = MIN_PICKUP_COUNT;
        }
        else
        {
            // A slot already forced to a coin skips the roll, leaving the decremented count in
            // place.
            if (mustBeCandy)
                return;
            var random = UnityEngine.Random.Range(0f, 1f);
            shouldBeActive = random <= 0.5f;
            pickupCount = MIN_PICKUP_COUNT;
        }

    }

    /// <summary>
    /// Returns null for an inactive slot. Otherwise undoes what GetReward left on the pooled clone:
    /// zero scale, disabled collider, cleared particles.
    /// </summary>
    protected override GameObject Spawn()
    {
        if (!shouldBeActive)
            return null;

        GameObject returnGO = base.Spawn();

        levelComponentClone.CachedTransform.localScale = Vector3.one;

        Transform modelTransform = (levelComponentClone as Pickup).ModelCachedTransform;
        // Completing leftover tweens first keeps an old pop or shrink from overriding the scale
        // reset.
        modelTransform.DOComplete(false);
        modelTransform.localScale = Vector3.one;
        (levelComponentClone as Pickup).ColliderderObject.SetActive(true);
        // Random starting yaw, then a linear 360 degree local turn over 12 seconds.
        modelTransform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 360), 0.0f);

        var rot = new Vector3(0, 360, 0);
        modelTransform.DORotate(rot, 12, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);

        // Shakes this link's own transform on y only, strength 0.75, for 8 seconds.
        CachedTransform.DOShakePosition(8f, new Vector3(0f, 0.75f, 0f), 0, 0.0f, false, true);

        (levelComponentClone as Pickup).Particles.Play();
        return returnGO;
    }

    /// <summary>
    /// Pays out by fruiType. Point types reset DistanceWithoutCoins and show floating points;
    /// coins, headstarts and revives add the online amount to both a run or session counter and the
    /// stored total.
    /// </summary>
    public void GetReward()
    {
        switch (fruiType)
        {
            case PickableType.score1:
                SingletonMonoBehaviour<StatisticsManager>.Instance.DistanceWithoutCoins = 0;
                ShowScorePicked(OnlineSettingsManager.Settings.SmallPointPickup);
                break;
            case PickableType.score2:
                SingletonMonoBehaviour<StatisticsManager>.Instance.DistanceWithoutCoins = 0;
                ShowScorePicked(OnlineSettingsManager.Settings.MediumPointPickup);
                break;
            case PickableType.score3:
                SingletonMonoBehaviour<StatisticsManager>.Instance.DistanceWithoutCoins = 0;
                ShowScorePicked(OnlineSettingsManager.Settings.BigPointPickup);
                break;
            case PickableType.coin:
                SingletonMonoBehaviour<StatisticsManager>.Instance.LastGameCoins += OnlineSettingsManager.Settings.CoinPickup;
                SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += OnlineSettingsManager.Settings.CoinPickup;
                break;
            case PickableType.headstart:
                SingletonMonoBehaviour<StatisticsManager>.Instance.HeadstartsPickedSession+= OnlineSettingsManager.Settings.HeadstartPickup;
                SingletonMonoBehaviour<StatisticsManager>.Instance.Headstarts += OnlineSettingsManager.Settings.HeadstartPickup;
                break;
            case PickableType.revive:
                SingletonMonoBehaviour<StatisticsManager>.Instance.ReviveTokensPickedSession += OnlineSettingsManager.Settings.RevivePickup;
                SingletonMonoBehaviour<StatisticsManager>.Instance.ReviveTokens += OnlineSettingsManager.Settings.RevivePickup;
                break;
            // Shield, evilCheese and chilli change no statistics here.
            default:
                break;
        }

        // Then the model pops to 1.2 in 0.05 seconds and shrinks to 0, and disabling the collider
        // stops a second catch until Spawn re-enables it.
        AudioManager.PlayAudioWithKey("get_character_common");

        (levelComponentClone as Pickup).ModelCachedTransform.DOScale(1.2f, 0.05f).OnComplete(() =>
        {
            (levelComponentClone as Pickup).ModelCachedTransform.DOScale(0, 0.15f);
        });
        (levelComponentClone as Pickup).Particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        (levelComponentClone as Pickup).ColliderderObject.SetActive(false);
    }

    /// <summary>
    /// Shows the points at this link's world position through the DistancePanel modal.
    /// </summary>
    private void ShowScorePicked(int score)
    {
        DistancePanel panel = SingletonMonoBehaviour<UIManager>.Instance.GetModal<DistancePanel>();
        panel.InstantiateScorePoints(score, CachedTransform.position);
    }

    /// <summary>
    /// The explicit cast throws InvalidCastException if the clone is not a Pickup.
    /// </summary>
    public Pickup GetPickup()
    {
        return (Pickup)levelComponentClone;
    }

    /// <summary>
    /// Weighted pick: with weights 40, 20, 10 and a roll of 65, the running sums 40 and 60 are
    /// passed and 70 exceeds it, giving index 2, score3. If no sum exceeds the roll, index 0 is
    /// kept.
    /// </summary>
    private PickableType GetRandomType()
    {
        int weight = UnityEngine.Random.Range(0, TotalWeight);
        int tempTypeIndex = 0;
        int basePower = 0;
        for (int i = 0; i < OnlineSettingsManager.Settings.PickableWeights.Length; i++)
        {
            basePower += OnlineSettingsManager.Settings.PickableWeights[i];
            if (weight < basePower)
            {
                tempTypeIndex = i;
                break;
            }
        }
        // Onboarding replaces the weighted result with a fixed type per step; values outside 0 to
        // 7 leave currentPickup unchanged. The flag is cleared so it applies once.
        if(mustBeOnBoard)
        {
            switch (onBoardItem)
            {
                case 0:
                    currentPickup = PickableType.score1;
                    break;
                case 1:
                    currentPickup = PickableType.score2;
                    break;
                case 2:
                    currentPickup = PickableType.score3;
                    break;
                case 3:
                    currentPickup = PickableType.coin;
                    break;
                case 4:
                    currentPickup = PickableType.evilCheese;
                    break;
                case 5:
                    currentPickup = PickableType.chilli;
                    break;
                case 6:
                    currentPickup = PickableType.shield;
                    break;
                case 7:
                    currentPickup = mustBeCandy ? PickableType.coin : (PickableType)tempTypeIndex;
                    break;
                default:
                    break;
            }
            mustBeOnBoard = false;
        }
        else
        {
            // A forced coin overrides the roll, and the flag is cleared after use.
            currentPickup = mustBeCandy ? PickableType.coin : (PickableType)tempTypeIndex;
            mustBeCandy = false;
        }
        return currentPickup;
    }
}
