/*
 * Keeps the single current mission, chooses the next one and persists it as JSON under the
 * "active_mission" key. Onboarding missions are taken in order by
 * StatisticsManager.OnboardingCount until OnBoardingMissionsSaved becomes 1. After that, regular
 * missions come from OnlineSettingsManager.Settings.Missions, first drawn at random and then by
 * stepping the mission index. The properties dictionary supplies live StatisticsManager readings
 * to Condition.Evaluate through GetProperty, and the rewards dictionary applies amounts for
 * ClaimReward. Evaluate records progress and completion; ClaimRewards grants rewards and moves on
 * to the next mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds all process related to missions. 
/// </summary>
public class MissionManager : SingletonMonoBehaviour<MissionManager> {

    /// <summary>
    /// Index of the chosen mission in whichever array it was drawn from; the regular branch of
    /// SetNextMission steps on from it.
    /// </summary>
    public int mission;
    /// <summary>
    /// Written by Mission.CheckObjectives and read by Condition.GetCurrentValue to choose between
    /// stored and live progress.
    /// </summary>
    public bool wrongCharacter;
    /// <summary>
    /// Experience before the last experience reward and the amount it granted, both set in
    /// ClaimReward.
    /// </summary>
    public int prevExp;
    public int expAmount, currentLevel;

    /// <summary>
    /// Mission data saved in player's prefs.
    /// </summary>
    public Mission SavedMission
    {
        // Deserializes on every read, so each get returns a new Mission object, and changes to it
        // are lost unless it is assigned back. An empty or missing entry gives null.
        get
        {
            // Load mission.
            string missionString = CustomPlayerPrefs.GetString("active_mission");

            if (!string.IsNullOrEmpty(missionString))
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Mission>(missionString);
            }
            else
            {
                return null;
            }
        }

        // Serializes the whole object, including runtime state such as each condition's
        // registeredValue, IsComplete and DateToActivate.
        set
        {
            // Save mission.
            CustomPlayerPrefs.SetString("active_mission", Newtonsoft.Json.JsonConvert.SerializeObject(value), false);
        }
    }

    /// <summary>
    /// Reference to currently active mission.
    /// </summary>
    public Mission CurrentMission
    {
        get;
        private set;
    }

    public bool IsCurrentMissionDiferent
    {
        get
        {
            // True when no mission is set or its ID differs from the stored one; each call reads
            // and deserializes the stored mission.
            if (CurrentMission == null || CurrentMission.ID != SavedMission.ID)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    // Dictionary with all properties that the missions can evaluate.
    private Dictionary<Condition.PropertyType, RefGet> properties = new Dictionary<Condition.PropertyType, RefGet>();

    // Dictionary with the method to grant each reward.
    private Dictionary<MissionReward.RewardType, RefSet> rewards = new Dictionary<MissionReward.RewardType, RefSet>();

    /// <summary>
    /// Wraps a getter delegate so that each property type maps to a live reading rather than to a
    /// stored value.
    /// </summary>
    private class RefGet
    {
        public RefGet(System.Func<object> getter) { Get = getter; }
        public System.Func<object> Get { get; private set; }
    }

    /// <summary>
    /// Wraps a setter delegate that applies a reward amount.
    /// </summary>
    private class RefSet
    {
        public RefSet(System.Action<object> setter) { Set = setter; }
        public System.Action<object> Set { get; private set; }
    }

    /// <summary>
    /// Properties are registered after Initialize; GetProperty registers them on demand if the
    /// dictionary is still empty.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Initialize
        Initialize();
        RegisterProperties();
        RegisterRewards();
    }

    public void Initialize()
    {
        // Get saved mission.
        Mission mission = SavedMission;

        if (mission != null)
        {
            // While onboarding is unfinished, the stored mission is kept only if OnboardingCount
            // still points inside the onboarding array.
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnBoardingMissionsSaved != 1)
            {
                if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount <= OnlineSettingsManager.Settings.OnBoardingMissions.Length - 1)
                {
                    // Reads the stored data again, so CurrentMission is a separate object from the
                    // local mission.
                    CurrentMission = SavedMission;

                    // After at least one game, the restored onboarding mission counts as already
                    // shown, so Evaluate will consider it.
                    if (SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount >= 1)
                    {
                        CurrentMission.HasBeenShowed = true;
                    }

                    // Reaching the last onboarding index marks onboarding as finished; with three
                    // onboarding missions this happens at OnboardingCount 2.
                    if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount == OnlineSettingsManager.Settings.OnBoardingMissions.Length - 1)
                    {
                        SingletonMonoBehaviour<StatisticsManager>.Instance.OnBoardingMissionsSaved = 1;
                    }
                }
            }
            else
            {
                // Set mission.
                CurrentMission = mission;
                // A regular mission may still be cooling down, so the countdown resumes from its
                // stored date.
                InitializeNextMissionTimer();
            }
        }
        else // Saved mission doesn't exist.
        {
            // Set new mission.
            SetCurrentMission();
        }
    }

    /// <summary>
    /// Sets the current mission.
    /// </summary>
    public void SetCurrentMission()
    {
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnBoardingMissionsSaved != 1)
        {
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount <= OnlineSettingsManager.Settings.OnBoardingMissions.Length - 1)
            {
                // Onboarding missions are taken in order, with OnboardingCount serving as both
                // progress and array index.
                mission = SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount;
                if (CheckMissionAvailable(OnlineSettingsManager.Settings.OnBoardingMissions, mission))
                {
                    // Uses the array element itself, so the flags set next also change the
                    // onboarding entry in the settings.
                    CurrentMission = OnlineSettingsManager.Settings.OnBoardingMissions[mission];

                    CurrentMission.HasBeenShowed = false;

                    // A date ten days before GameManager.Date makes IsActive true at once, and
                    // InitializeNextMissionTimer then starts no countdown because the remaining
                    // time is negative.
                    CurrentMission.DateToActivate = SingletonMonoBehaviour<GameManager>.Instance.Date.AddDays(-10);

                    // Save mission.
                    SavedMission = CurrentMission;
                    InitializeNextMissionTimer();
                    Debug.Log("Setting current mission from place 1");
                }
                else
                {
                    // An onboarding mission that needs an unbought character is skipped by
                    // advancing the onboarding count.
                    SetNextMission();
                }
            }
        }
        else
        {
            // Select the mission.
            mission = UnityEngine.Random.Range(0, OnlineSettingsManager.Settings.Missions.Length);

            // The draw above uses int Random.Range, whose upper bound is excluded, so the index is
            // valid for any non-empty array.
            if (CheckMissionAvailable(OnlineSettingsManager.Settings.Missions, mission))
            {
                CurrentMission = OnlineSettingsManager.Settings.Missions[mission];

                CurrentMission.HasBeenShowed = false;
                // Before the first game the mission is active at once (a day in the past);
                // otherwise it activates MissionCooldown seconds after DateTime.Now.
                CurrentMission.DateToActivate = SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount <= 0 ? SingletonMonoBehaviour<GameManager>.Instance.Date.AddDays(-1) : DateTime.Now.AddSeconds(OnlineSettingsManager.Settings.MissionCooldown);

                // Save mission.
                SavedMission = CurrentMission;
                CurrentMission = SavedMission; // a copy, so that a later draw of this mission starts anew

                // Update statistics.
                SingletonMonoBehaviour<StatisticsManager>.Instance.MissionsNum = 1;
                SingletonMonoBehaviour<UIManager>.Instance.SetSkipButton();
                InitializeNextMissionTimer();
                Debug.Log("Setting current mission from place 2");
            }
            else
            {
                // SetNextMission tries the following index, so an unavailable draw moves on in
                // order rather than drawing again.
                SetNextMission();
            }
        }
    }

    /// <summary>
    /// Sets the new mission from dictionary.
    /// </summary>
    public void SetNextMission()
    {
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnBoardingMissionsSaved != 1)
        {
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount <= OnlineSettingsManager.Settings.OnBoardingMissions.Length - 1)
            {
                // The onboarding count advances before the next mission is looked up, so each call
                // moves one step.
                SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount++;
                SingletonMonoBehaviour<StatisticsManager>.Instance.CheckMissionCount++;

                // This is past the last onboarding mission; with three onboarding missions it
                // happens when the count reaches 3. Onboarding is marked finished, and
                // SetCurrentMission then takes its regular-mission branch.
                if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount == OnlineSettingsManager.Settings.OnBoardingMissions.Length)
                {
                    Debug.Log("Triggering completion");

                    SingletonMonoBehaviour<StatisticsManager>.Instance.OnBoardingMissionsSaved = 1;
                    SetCurrentMission();
                    TutorialManager.isOff = true;
                    TutorialManager.isOver = true;

                    return;
                }

                mission = SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount;
                if (CheckMissionAvailable(OnlineSettingsManager.Settings.OnBoardingMissions, mission))
                {
                    if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount == OnlineSettingsManager.Settings.OnBoardingMissions.Length)
                    {
                        SetNextMission();
                    }
                    else
                    {
                        CurrentMission = OnlineSettingsManager.Settings.OnBoardingMissions[mission];

                        CurrentMission.HasBeenShowed = false;

                        CurrentMission.DateToActivate = SingletonMonoBehaviour<GameManager>.Instance.Date.AddDays(-10);

                        // Save mission.
                        SavedMission = CurrentMission;
                        InitializeNextMissionTimer();
                    }
                }
                else
                {
                    // Unavailable onboarding missions are skipped by recursing, which advances the
                    // count again.
                    SetNextMission();
                }
            }
        }
        else
        {
            // Regular missions follow in order from the last index, and the step below wraps to 0
            // after the last entry: with five missions, index 4 is followed by 0.
            SingletonMonoBehaviour<StatisticsManager>.Instance.CheckMissionCount++;

            // Select the mission.
            mission = mission + 1 >= OnlineSettingsManager.Settings.Missions.Length ? 0 : mission + 1;
            if (CheckMissionAvailable(OnlineSettingsManager.Settings.Missions, mission))
            {
                CurrentMission = OnlineSettingsManager.Settings.Missions[mission];

                CurrentMission.HasBeenShowed = false;

                // Same activation rule as SetCurrentMission, but the cooldown is measured from
                // GameManager.Date rather than DateTime.Now.
                CurrentMission.DateToActivate = SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount <= 0 ? SingletonMonoBehaviour<GameManager>.Instance.Date.AddDays(-1) : SingletonMonoBehaviour<GameManager>.Instance.Date.AddSeconds(OnlineSettingsManager.Settings.MissionCooldown);

                // Save mission.
                SavedMission = CurrentMission;
                CurrentMission = SavedMission; // a copy, so that a later draw of this mission starts anew
                SingletonMonoBehaviour<StatisticsManager>.Instance.MissionsNum = 1;
                SingletonMonoBehaviour<UIManager>.Instance.SetSkipButton();
                InitializeNextMissionTimer();
            }
            else
            {
                // Recursion continues through the array until an available mission is found.
                SetNextMission();
            }
        }
        
    }

    public void SkipMission()
    {
        // Does nothing when the player has fewer coins than the skip price; coins are charged only
        // once an available mission is drawn.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.SkipButtonAmount > SingletonMonoBehaviour<StatisticsManager>.Instance.Coins)
        {
            return;
        }
        // This is a fresh random draw, which may pick the current mission again.
        mission = UnityEngine.Random.Range(0, OnlineSettingsManager.Settings.Missions.Length);

        if (CheckMissionAvailable(OnlineSettingsManager.Settings.Missions, mission))
        {
            CurrentMission = OnlineSettingsManager.Settings.Missions[mission];

            CurrentMission.HasBeenShowed = false;

            // This date is replaced further down before saving, so the chosen mission ends up
            // active at once.
            CurrentMission.DateToActivate = SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount <= 0 ? DateTime.Now.AddDays(-1) : DateTime.Now.AddSeconds(OnlineSettingsManager.Settings.MissionCooldown);


            // Update statistics.
            SingletonMonoBehaviour<StatisticsManager>.Instance.Coins -= SingletonMonoBehaviour<StatisticsManager>.Instance.SkipButtonAmount;
            // Each skip raises MissionsNum, which SetCurrentMission and SetNextMission reset to 1
            // when they set a regular mission.
            SingletonMonoBehaviour<StatisticsManager>.Instance.MissionsNum++;
            SingletonMonoBehaviour<UIManager>.Instance.SetSkipButton();


            // Closes the proposal and reopens it 0.25 seconds later through Scheduler.
            SingletonMonoBehaviour<UIManager>.Instance.CloseMissionProposal();
            SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
            {
                SingletonMonoBehaviour<UIManager>.Instance.OpenMissionProposal();
            }, 0.25f);
            SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission.DateToActivate = SingletonMonoBehaviour<GameManager>.Instance.Date.AddDays(-10);
            // Save mission.
            SavedMission = CurrentMission;
            CurrentMission = SavedMission; // a copy, so that a later draw of this mission starts anew
            SingletonMonoBehaviour<StatisticsManager>.Instance.ResetStatisticsAfterMission();
            InitializeNextMissionTimer();
        }
        else
        {
            // An unavailable draw retries with another random index without charging.
            SkipMission();
        }
    }

    /// <summary>
    /// Requires a valid index into missions. A mission is unavailable only when one of its
    /// SpecificCharacter objectives names a character that is not bought; a mission without
    /// objectives is always available.
    /// </summary>
    private bool CheckMissionAvailable(Mission[] missions, int mission)
    {
        bool charAvailable = false;
        if (missions[mission].Objectives.Count > 0)
        {
            foreach (Condition cond in missions[mission].Objectives)
            {
                if (cond.Property == Condition.PropertyType.SpecificCharacter)
                {
                    // Breaking on the first unavailable character keeps the result false; other
                    // objectives set it to true only while no earlier check has failed.
                    charAvailable = CharacterAvailable(cond);
                    if (!charAvailable)
                    {
                        break;
                    }
                }
                else
                {
                    charAvailable = true;
                }
            }
            return charAvailable;
        }
        else
        {
            return true;
        }
    }

    private bool CharacterAvailable(Condition condition)
    {
        bool charAvailable = false;
        for (int i = 0; i < SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters.Count; i++)
        {
            // The objective's Value holds the character ID: Value 3 matches only a bought entry
            // whose ID is 3.
            if (condition.Value == SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters[i].ID && SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters[i].Bought)
            {
                charAvailable = true;
            }
            if (charAvailable)
            {
                // Jumps the counter past the end to stop the loop once a match is found.
                i = 100000;
            }
        }
        return charAvailable;
    }

    private void InitializeNextMissionTimer()
    {
        // Seconds until activation, measured from GameManager.Date; a date one hour ahead gives
        // 3600.
        float time = (float)(CurrentMission.DateToActivate - SingletonMonoBehaviour<GameManager>.Instance.Date).TotalSeconds;
        if (time < 0)
        {
            time = 0;
        }
        // A mission that is already active leaves the timer untouched; it is neither set nor
        // switched off.
        if (time > 0)
        {
            SingletonMonoBehaviour<ProposalManager>.Instance.NextMissionTimer.TimerInSeconds = Mathf.Clamp(time, 0, Mathf.Infinity);
            SingletonMonoBehaviour<ProposalManager>.Instance.NextMissionTimer.IsTimerActive = true;
        }
    }


    public object GetProperty(Condition.PropertyType property)
    {

        // Fills the getters on first use if the dictionary is still empty.
        if (properties == null || properties.Count == 0)
            RegisterProperties();


        // Only types added in RegisterProperties can be read, and the dictionary indexer throws
        // KeyNotFoundException for any other. The result is boxed, and Condition converts it with
        // Convert.ToSingle.
        return properties[property].Get();
    }

    public void ClaimReward(MissionReward.RewardType reward, float amount)
    {
        // Experience is granted here directly, keeping the previous total and the truncated amount
        // (2.9 gives 2), and returns before the dictionary lookup.
        if (reward == MissionReward.RewardType.Experience)
        {
            prevExp = SingletonMonoBehaviour<StatisticsManager>.Instance.Experience;
            
            expAmount = (int)amount;
            SingletonMonoBehaviour<StatisticsManager>.Instance.Experience += expAmount;
            return;
        }


        // Only Coins and Experience are registered in rewards.
        rewards[reward].Set(amount);
    }

    /// <summary>
    /// Evaluates the missions objectives.
    /// </summary>
    public void Evaluate()
    {
        // Nothing is evaluated or saved while the mission is complete, still cooling down, or not
        // yet shown.
        if (CurrentMission.IsComplete || !CurrentMission.IsActive || !CurrentMission.HasBeenShowed)
            return;

        // Evaluate the objectives.
        if (CurrentMission.CheckObjectives())
        {
            // Reached only on the call that completes the mission, because the IsComplete check
            // above stops later calls from counting again.
            SingletonMonoBehaviour<StatisticsManager>.Instance.TotalMissionProgress += 1;
            SingletonMonoBehaviour<StatisticsManager>.Instance.CompletedMissionCount++;
            SingletonMonoBehaviour<StatisticsManager>.Instance.MissionCompletedID = CurrentMission.ID.ToString();
            SingletonMonoBehaviour<StatisticsManager>.Instance.IslevelingUp = true;
        }

        //Save the mission.
        SavedMission = CurrentMission;
    }

    public void ClaimRewards()
    {
        // Rewards are granted only if the mission was completed, and the analytics event is logged
        // while CurrentMission is still the finished one.
        CurrentMission.ClaimRewards();
        Dictionary<string, object> parameters = new Dictionary<string, object>()
        {
            { "MissionID", CurrentMission.ID }
        };
        SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFlowEvent("UI_ScreenCompleteMission", parameters);
        // Compares with <= Length, one more than the last index, so SetNextMission also runs when
        // the count has just reached the end; SetNextMission then branches on
        // OnBoardingMissionsSaved itself.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount <= OnlineSettingsManager.Settings.OnBoardingMissions.Length)
        {
            SetNextMission();
        }
        else
        {
            SetCurrentMission();
        }
        // Statistics are reset only after the next mission is chosen.
        SingletonMonoBehaviour<StatisticsManager>.Instance.ResetStatisticsAfterMission();

    }

    // Registers all properties that the missions can evaluate.
    private void RegisterProperties()
    {
        // Each getter reads StatisticsManager at call time, so evaluation sees current values.
        // Distance maps to Score, whose gain Condition tracks with LastGameScore.
        properties.Add(Condition.PropertyType.Distance, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.Score; }));
        properties.Add(Condition.PropertyType.Coins, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.LastGameCoins; }));
        // Always 1, so an incremental Times objective counts evaluations: Higher with Value 3 and
        // stored progress 0 passes on the third.
        properties.Add(Condition.PropertyType.Times, new RefGet(() => { return 1; }));
        properties.Add(Condition.PropertyType.NearDeath, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.NearDeathSession; }));
        properties.Add(Condition.PropertyType.ReviveTokensPicked, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.ReviveTokensPickedSession; }));
        properties.Add(Condition.PropertyType.PointsPicked, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PointsPickupsSession; }));
        properties.Add(Condition.PropertyType.HeadstartUsed, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.HeadstartsUsedSession; }));
        properties.Add(Condition.PropertyType.HeadstartPicked, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.HeadstartsPickedSession; }));
        properties.Add(Condition.PropertyType.DistanceWithoutCoins, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.MaxDistanceWithoutCoins; }));
        properties.Add(Condition.PropertyType.SpecificCharacter, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentCharacterID; }));
        // These registrations index lastPickupTaken as 0 candy, 1 strawberry, 2 grape, 3
        // pineapple, 4 shield, 5 cheese and 6 chili.
        properties.Add(Condition.PropertyType.GrapePickUp, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[2]; }));
        properties.Add(Condition.PropertyType.CandyPickUp, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[0]; }));
        properties.Add(Condition.PropertyType.StrawberryPickUp, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[1]; }));
        properties.Add(Condition.PropertyType.PineapplePickUp, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[3]; }));
        properties.Add(Condition.PropertyType.ShieldPickUp, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[4]; }));
        properties.Add(Condition.PropertyType.SweetItemsPickUp, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpSweetItems; }));
        properties.Add(Condition.PropertyType.DifferentCharactersPickItem, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpSweetItemsWithDifferentCharacters; }));
        properties.Add(Condition.PropertyType.TimesPlayed, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount; }));
        properties.Add(Condition.PropertyType.AllCharacters, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.AllCharactersUnlocked; }));
        properties.Add(Condition.PropertyType.TotalCandiesCaught, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.TotalCandies; }));
        properties.Add(Condition.PropertyType.TotalPineapples, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.TotalPineApples; }));
        properties.Add(Condition.PropertyType.TotalStrawberries, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.TotalStrawberries; }));
        properties.Add(Condition.PropertyType.TotalGrapes, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGrapes; }));
        properties.Add(Condition.PropertyType.CheesePickup, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[5]; }));
        properties.Add(Condition.PropertyType.ChiliPickup, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[6]; }));
        properties.Add(Condition.PropertyType.CandyLastGame, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpCandies; }));
        properties.Add(Condition.PropertyType.StrawberryLastGame, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpStrawberries; }));
        properties.Add(Condition.PropertyType.GrapeLastGame, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpGrapes; }));
        properties.Add(Condition.PropertyType.PineappleLastGame, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpPineapples; }));
        properties.Add(Condition.PropertyType.ShieldLastGame, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpShield; }));
        properties.Add(Condition.PropertyType.CheeseLastGame, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpCheese; }));
        properties.Add(Condition.PropertyType.ChiliLastGame, new RefGet(() => { return SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpChili; }));
    }

    private void RegisterRewards()
    {
        rewards.Add(MissionReward.RewardType.Coins, new RefSet((value) =>
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so 2.5
            // adds 2 and 3.5 adds 4.
            SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += Convert.ToInt32(value);
        }));

        // ClaimReward handles experience before reaching this dictionary, so this setter does
        // nothing.
        rewards.Add(MissionReward.RewardType.Experience, new RefSet((value) =>
        {
        }));
    }
}
