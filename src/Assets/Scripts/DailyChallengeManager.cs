/*
 * Picks a daily challenge from the missions in the online settings, saves it as JSON under the
 * "active_challenge" preference, and exposes its timing and the statistics its objectives are
 * measured against. Awake fills two lookup tables: one maps condition types to getters that read
 * StatisticsManager, the other maps reward types to setters. When more than one game has been
 * played and a saved mission is active, Awake also schedules the challenge popup half a second
 * later. Initialize reloads the saved mission or draws a first one. SetCurrentMission,
 * SetInitialMission and SetNextMission share one path: pick an index, check it with
 * CheckMissionAvailable, stamp the activation date, save, reload the saved copy, and let
 * InitializeNextMissionTimer roll over a mission older than a day.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Stores objectives for the daily mission, loads them at start
/// </summary>
public class DailyChallengeManager : SingletonMonoBehaviour<DailyChallengeManager>
{
    /// <summary>
    /// Index into the DailyMissions array of the mission last drawn or stepped to; SetNextMission
    /// advances from it.
    /// </summary>
    public int mission;
    public bool wrongCharacter;
    /// <summary>
    /// Set by ClaimReward for an experience reward: the experience total before the claim, and
    /// below it the whole amount added.
    /// </summary>
    public int prevExp;
    public int expAmount;
    public int currentLevel;

    /// <summary>
    /// Filled once by RegisterProperties in Awake; GetProperty throws KeyNotFoundException for a
    /// type that was not registered there.
    /// </summary>
    private Dictionary<Condition.PropertyType, RefGet> properties = new Dictionary<Condition.PropertyType, RefGet>();
    /// <summary>
    /// Filled by RegisterRewards; the Experience entry exists, but ClaimReward handles that type
    /// itself.
    /// </summary>
    private Dictionary<MissionReward.RewardType, RefSet> rewards = new Dictionary<MissionReward.RewardType, RefSet>();

    public DailyChallengeManager()
    {
    }

    /// <summary>
    /// Each get deserializes the stored JSON into a new Mission, so two reads give separate objects
    /// and changes to one are kept only when assigned back; an empty stored string yields null.
    /// </summary>
    public Mission SavedMission
    {
        get
        {
            string savedMission = CustomPlayerPrefs.GetString("active_challenge");

            if (!string.IsNullOrEmpty(savedMission))
                return JsonConvert.DeserializeObject<Mission>(savedMission);

            return null;
        }

        set
        {
            CustomPlayerPrefs.SetString("active_challenge", JsonConvert.SerializeObject(value), false);
        }
    }

    /// <summary>
    /// After any of the Set methods or Initialize this is the reloaded saved copy, not the array
    /// element in the online settings, so edits to it do not reach that array.
    /// </summary>
    public Mission CurrentMission { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // Dictionary.Add throws on a duplicate key, so both tables are filled once per instance,
        // and this must happen before GetProperty or ClaimReward are used.
        RegisterProperties();
        RegisterRewards();

        // The SavedMission getter is read twice here, and each read deserializes the JSON again.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount > 1
            && SingletonMonoBehaviour<DailyChallengeManager>.Instance.SavedMission != null
            && SingletonMonoBehaviour<DailyChallengeManager>.Instance.SavedMission.IsActive)
        {
            // Opens the popup after a 0.5 second delay and then calls Initialize on the modal, so
            // the modal must be open by the time GetModal runs.
            SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this,
             () =>
                {
                    SingletonMonoBehaviour<UIManager>.Instance.OpenModal<DailyChallangePopUp>();
                    SingletonMonoBehaviour<UIManager>.Instance.GetModal<DailyChallangePopUp>().Initialize();
                }, 0.5f);
        }
    }

    /// <summary>
    /// Restores the saved mission and rolls it over if it is more than a day past activation; with
    /// nothing saved it draws a first mission that activates at the current game date.
    /// </summary>
    public void Initialize()
    {
        if (SavedMission != null)
        {
            CurrentMission = SavedMission;
            InitializeNextMissionTimer();
        }
        else
        {
            SetInitialMission();
        }
    }

    /// <summary>
    /// Set current misssion and its timer
    /// </summary>
    public void SetCurrentMission()
    {
        mission = DrawMission();
        if (CheckMissionAvailable(mission) == true)
        {
            // HasBeenShowed and DateToActivate are written onto the settings array element itself
            // before it is serialized.
            CurrentMission = OnlineSettingsManager.Settings.DailyMissions[mission];
            CurrentMission.HasBeenShowed = true;
            // With no games played the mission activates now. Otherwise it activates when the
            // saved mission's day ends. Example: saved activation at 10:00 yesterday and now 09:00
            // leave 3600 seconds, so the new activation is 10:00 today. Reading the saved mission
            // here means one must already be saved on this branch.
            CurrentMission.DateToActivate = SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount <= 0 ? SingletonMonoBehaviour<GameManager>.Instance.Date : SingletonMonoBehaviour<GameManager>.Instance.Date.AddSeconds(SecondsLeftToCompleteChallengeSavedMission);
            SavedMission = CurrentMission;
            CurrentMission = SavedMission; // a copy, so that a later draw of this mission starts anew
            InitializeNextMissionTimer();
            SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyCompleted = false;
        }
        else
        {
            SetNextMission();
        }
    }

    /// <summary>
    /// Same path as SetCurrentMission, except that the activation date is the current game date
    /// whatever the games count, so it needs no saved mission.
    /// </summary>
    public void SetInitialMission()
    {
        mission = DrawMission();
        if (CheckMissionAvailable(mission) == true)
        {
            CurrentMission = OnlineSettingsManager.Settings.DailyMissions[mission];
            CurrentMission.HasBeenShowed = true;
            CurrentMission.DateToActivate = SingletonMonoBehaviour<GameManager>.Instance.Date;
            SavedMission = CurrentMission;
            CurrentMission = SavedMission; // a copy, so that a later draw of this mission starts anew
            InitializeNextMissionTimer();
            SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyCompleted = false;
        }
        else
        {
            SetNextMission();
        }
    }

    /// <summary>
    /// Steps to the following index and calls itself again until CheckMissionAvailable accepts one.
    /// Example: with 5 missions and mission 4, the next index is 0.
    /// </summary>
    public void SetNextMission()
    {
        mission = mission + 1 >= OnlineSettingsManager.Settings.DailyMissions.Length ? 0 : mission + 1;
        if (CheckMissionAvailable(mission) == true)
        {
            CurrentMission = OnlineSettingsManager.Settings.DailyMissions[mission];
            CurrentMission.HasBeenShowed = true;
            CurrentMission.DateToActivate = SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount <= 0 ? SingletonMonoBehaviour<GameManager>.Instance.Date : SingletonMonoBehaviour<GameManager>.Instance.Date.AddSeconds(SecondsLeftToCompleteChallengeSavedMission);
            SavedMission = CurrentMission;
            CurrentMission = SavedMission; // a copy, so that a later draw of this mission starts anew
            InitializeNextMissionTimer();
            SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyCompleted = false;
        }
        else
        {
            SetNextMission();
        }
    }

    private int DrawMission()
    {
        // The int overload of Random.Range excludes the upper bound, so the result is a valid
        // index from 0 to Length - 1.
        return UnityEngine.Random.Range(0, OnlineSettingsManager.Settings.DailyMissions.Length);
    }

    /// <summary>
    /// A mission with no objectives is accepted. A SpecificCharacter objective with a set id needs
    /// that character bought, and a failure ends the scan with false. One with -1 gets a random
    /// character and accepts the mission at once. Any other objective sets the result to true.
    /// </summary>
    private bool CheckMissionAvailable(int mission)
    {
        bool available = false;

        if (OnlineSettingsManager.Settings.DailyMissions[mission].Objectives.Count > 0)
        {
            foreach (Condition condition in OnlineSettingsManager.Settings.DailyMissions[mission].Objectives)
            {
                if (condition.Property == Condition.PropertyType.SpecificCharacter)
                {
                    if (condition.Value != -1f)
                        available = CharacterAvailable(condition);
                    else
                    {
                        // Writes the chosen character into the condition held in the online
                        // settings, so later checks of this mission see a concrete id instead of
                        // -1.
                        condition.Value = SingletonMonoBehaviour<StatisticsManager>.Instance.ChooseRandomDailyCharacter;
                        return true;
                    }

                    if (available == false)
                        break;
                }
                else
                    available = true;
            }
            return available;
        }
        else
            return true;
    }

    /// <summary>
    /// Scans the shop's available in-app items for one whose ID equals the condition value and is
    /// bought; setting j to 100000 ends the loop after the first match.
    /// </summary>
    private bool CharacterAvailable(Condition condition)
    {
        bool available = false;
        for (int j = 0; j < SingletonMonoBehaviour<ShopManager>.Instance.AvailableInApps.Count; j++)
        {
            if (condition.Value == SingletonMonoBehaviour<ShopManager>.Instance.AvailableInApps[j].ID
            && SingletonMonoBehaviour<ShopManager>.Instance.AvailableInApps[j].Bought == true)
                available = true;
            if (available == true)
                j = 100000;
        }
        return available;
    }

    /// <summary>
    /// Rolls the mission forward a day at a time. Example: activation two days ago at 10:00 and now
    /// 11:00 give an age of 49 hours. SetCurrentMission then activates the new mission at yesterday
    /// 10:00, which is 25 hours old, so it runs again and lands at 10:00 today, which is 1 hour
    /// old.
    /// </summary>
    private void InitializeNextMissionTimer()
    {
        double activateTime = (CurrentMission.DateToActivate - SingletonMonoBehaviour<GameManager>.Instance.Date).TotalSeconds;

        // activateTime is negative once the activation date has passed, so its negation is the
        // mission's age in seconds; 86400 seconds is one day.
        if ((-(float)activateTime) > 86400.0f) // 1 day
        {
            SetCurrentMission();
        }
    }

    public bool IsChallengeActive
    {
        get
        {
            return SecondsLeftToActivate <= 0.0f;
        }
    }

    /// <summary>
    /// Seconds until the current mission's day ends, which is DateToActivate plus one day; the
    /// value is negative once that moment has passed.
    /// </summary>
    public float SecondsLeftToCompleteChallenge
    {
        get
        {
            DateTime dateToDeactivate = CurrentMission.DateToActivate + TimeSpan.FromDays(1);
            return (float)(dateToDeactivate - SingletonMonoBehaviour<GameManager>.Instance.Date).TotalSeconds;
        }
    }

    /// <summary>
    /// Same computation on a fresh deserialization of the saved mission, so it does not depend on
    /// CurrentMission being set, but a mission must be saved.
    /// </summary>
    public float SecondsLeftToCompleteChallengeSavedMission
    {
        get
        {
            DateTime dateToDeactivate = SavedMission.DateToActivate + TimeSpan.FromDays(1);
            return (float)(dateToDeactivate - SingletonMonoBehaviour<GameManager>.Instance.Date).TotalSeconds;
        }
    }

    /// <summary>
    /// Zero or less once now reaches DateToActivate minus one day. Example: activation at 10:00
    /// tomorrow and now 11:00 today give -3600, so IsChallengeActive is true.
    /// </summary>
    public float SecondsLeftToActivate
    {
        get
        {
            return (float)(CurrentMission.DateToActivate - SingletonMonoBehaviour<GameManager>.Instance.Date - TimeSpan.FromDays(1)).TotalSeconds;
        }
    }

    /// <summary>
    /// Returns the live value boxed as object; for Times the getter returns 1 on every call.
    /// </summary>
    public object GetProperty(Condition.PropertyType property)
    {
        return properties[property].Get();
    }

    /// <summary>
    /// The int cast truncates the experience amount toward zero, so 12.7 becomes 12. Any other type
    /// goes through the rewards table, which throws KeyNotFoundException for an unregistered type.
    /// </summary>
    public void ClaimReward(MissionReward.RewardType reward, float amount)
    {
        if (reward == MissionReward.RewardType.Experience)
        {
            prevExp = SingletonMonoBehaviour<StatisticsManager>.Instance.Experience;
            expAmount = (int)amount;
            SingletonMonoBehaviour<StatisticsManager>.Instance.Experience += expAmount;
        }
        else
            rewards[reward].Set(amount);
    }

    #region Deprecated stuff
    /// <summary>
    /// Forwards to SetCurrentMission, which draws and saves a new mission.
    /// </summary>
    [Obsolete]
    public void ResetMission()
    {
        SetCurrentMission();
    }
    #endregion

    /// <summary>
    /// Each getter reads StatisticsManager when it is called, not at registration, so a condition
    /// sees the value current at evaluation time.
    /// </summary>
    private void RegisterProperties()
    {
        properties.Add(Condition.PropertyType.Distance, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.Score));
        properties.Add(Condition.PropertyType.Coins, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.LastGameCoins));
        properties.Add(Condition.PropertyType.Times, new RefGet(() => 1));
        properties.Add(Condition.PropertyType.NearDeath, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.NearDeathSession));
        properties.Add(Condition.PropertyType.ReviveTokensPicked, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.ReviveTokensPickedSession));
        properties.Add(Condition.PropertyType.PointsPicked, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PointsPickupsSession));
        properties.Add(Condition.PropertyType.HeadstartUsed, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.HeadstartsUsedSession));
        properties.Add(Condition.PropertyType.HeadstartPicked, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.HeadstartsPickedSession));
        properties.Add(Condition.PropertyType.DistanceWithoutCoins, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.MaxDistanceWithoutCoins));
        properties.Add(Condition.PropertyType.SpecificCharacter, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentCharacterID));

        // The per-fruit pickup types read fixed slots of lastPickupTaken: candy 0, strawberry 1,
        // grape 2, pineapple 3, shield 4.
        properties.Add(Condition.PropertyType.GrapePickUp, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[2]));
        properties.Add(Condition.PropertyType.CandyPickUp, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[0]));
        properties.Add(Condition.PropertyType.StrawberryPickUp, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[1]));
        properties.Add(Condition.PropertyType.PineapplePickUp, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[3]));
        properties.Add(Condition.PropertyType.ShieldPickUp, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.lastPickupTaken[4]));

        properties.Add(Condition.PropertyType.SweetItemsPickUp, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpSweetItems));
        properties.Add(Condition.PropertyType.DifferentCharactersPickItem, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpSweetItemsWithDifferentCharacters));
        properties.Add(Condition.PropertyType.TimesPlayed, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount));
        properties.Add(Condition.PropertyType.AllCharacters, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.AllCharactersUnlocked));
        properties.Add(Condition.PropertyType.TotalCandiesCaught, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.TotalCandies));
        properties.Add(Condition.PropertyType.TotalPineapples, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.TotalPineApples));
        properties.Add(Condition.PropertyType.TotalStrawberries, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.TotalStrawberries));
        properties.Add(Condition.PropertyType.TotalGrapes, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGrapes));

        properties.Add(Condition.PropertyType.CandyLastGame, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpCandies));
        properties.Add(Condition.PropertyType.StrawberryLastGame, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpStrawberries));
        properties.Add(Condition.PropertyType.GrapeLastGame, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpGrapes));
        properties.Add(Condition.PropertyType.PineappleLastGame, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpPineapples));
        properties.Add(Condition.PropertyType.ShieldLastGame, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpShield));
        properties.Add(Condition.PropertyType.CheeseLastGame, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpCheese));
        properties.Add(Condition.PropertyType.ChiliLastGame, new RefGet(() => SingletonMonoBehaviour<StatisticsManager>.Instance.PickUpChili));
    }

    private void RegisterRewards()
    {
        // Convert.ToInt32 rounds the boxed float to the nearest integer with ties to even, so 2.5
        // becomes 2, unlike the truncation ClaimReward applies to experience.
        rewards.Add(MissionReward.RewardType.Coins, new RefSet(value => SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += Convert.ToInt32(value)));
        rewards.Add(MissionReward.RewardType.Experience, new RefSet(value =>  // See SingletonMonoBehaviour<DailyChallengeManager>.Instance.ClaimReward()
        {

        }));
    }

    #region Helper Classes
    /// <summary>
    /// Wraps a getter delegate so the properties table can hold values of any type as object.
    /// </summary>
    private sealed class RefGet
    {
        public RefGet(Func<object> getter)
        {
            Get = getter;
        }

        public Func<object> Get { get; private set; }
    }

    /// <summary>
    /// Wraps a setter delegate that takes the reward amount as object.
    /// </summary>
    private sealed class RefSet
    {
        public RefSet(Action<object> setter)
        {
            Set = setter;
        }

        public Action<object> Set { get; private set; }
    }
    #endregion
}
