/*
 * Each mission bundles objective conditions and rewards with runtime state: completion, whether it
 * has been shown, and when it becomes active. CheckObjectives and CheckObjectivesChallenge first
 * require every SpecificCharacter objective to pass, which sets the wrongCharacter flag on
 * MissionManager or DailyChallengeManager that Condition.GetCurrentValue reads. They then evaluate
 * all objectives and latch IsComplete. The challenge variant also claims rewards as soon as the
 * mission completes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Holds all information about mission type.
/// </summary>
[Serializable]
public class Mission {

    public int ID;
    public string Description;
    public List<Condition> Objectives;
    public List<MissionReward> Rewards;

    [HideInInspector]
    public bool IsComplete;

    [HideInInspector]
    public bool HasBeenShowed;

    [HideInInspector]
    public DateTime DateToActivate;

    public bool IsActive
    {
        get
        {
            // The comparison is strict, so a mission is active only once GameManager.Date is past
            // DateToActivate; managers set a date in the past to make a mission active at once.
            return DateToActivate < SingletonMonoBehaviour<GameManager>.Instance.Date;
        }
    }

    public Mission()
    {
        Objectives = new List<Condition>();
        Rewards = new List<MissionReward>();

        ID = -1;
    }

    /// <summary>
    /// Keeps the given list objects themselves, not copies, so later changes to those lists show in
    /// this mission.
    /// </summary>
    public Mission(int id, string description, List<Condition> conditions, List<MissionReward> rewards)
    {
        ID = id;
        Description = description;
        Objectives = conditions;
        Rewards = rewards;
    }

    public float GetObjectiveValue()
    {
        // Progress display reads the last objective only; an empty list gives 0.
        if (Objectives.Count > 0)
        {
            return Objectives[Objectives.Count - 1].Value;
        }

        return 0;
    }

    public float GetObjectiveCurrentValue()
    {
        if(Objectives.Count > 0)
        {
            return Objectives[Objectives.Count - 1].GetCurrentValue(false);
        }

        return 0;
    }

    public int GetCoinReward()
    {
        float coinReward = 0;
        foreach (MissionReward reward in Rewards)
        {
            if (reward.Reward == MissionReward.RewardType.Coins)
            {
                coinReward += reward.Amount;
            }
        }
        // Sums every Coins reward and truncates the total: amounts 2.5 and 1.7 give 4.
        return (int)coinReward;
    }

    /// <summary>
    /// Evaluates if all objectives are met.
    /// </summary>
    public bool CheckObjectives()
    {
        for(int i = 0; i < Objectives.Count; i++)
        {
            // Character objectives are checked first; the first failing one clears wrongCharacter
            // and returns before any other objective is evaluated.
            if (Objectives[i].Property == Condition.PropertyType.SpecificCharacter)
                if (Objectives[i].Evaluate() == false)
                {
                    SingletonMonoBehaviour<MissionManager>.Instance.wrongCharacter = false;
                    return false;
                }
            // This runs after every iteration that did not return, so the flag ends up true when
            // there is at least one objective and no character objective failed; with no
            // objectives it is left unchanged.
            SingletonMonoBehaviour<MissionManager>.Instance.wrongCharacter = true;
        }
        // A mission that is already complete returns true without evaluating again, so its stored
        // progress stops changing.
        if (!IsComplete)
        {
            foreach (Condition obj in Objectives)
            {
                // Stops at the first failing objective, so objectives after it are not evaluated
                // and their stored progress is not updated on this call.
                if (!obj.Evaluate())
                {
                    SingletonMonoBehaviour<StatisticsManager>.Instance.IsMissionCompleted = IsComplete;
                    return false;
                }
            }

            IsComplete = true;

            SingletonMonoBehaviour<StatisticsManager>.Instance.IsMissionCompleted = IsComplete;
        }

        return true;
    }

    /// <summary>
    /// Evaluates if all objectives are met.
    /// </summary>
    public bool CheckObjectivesChallenge()
    {
        for(int i = 0; i < Objectives.Count; i++)
        {
            if (Objectives[i].Property == Condition.PropertyType.SpecificCharacter)
                if (Objectives[i].Evaluate() == false)
                {
                    SingletonMonoBehaviour<DailyChallengeManager>.Instance.wrongCharacter = false;
                    return false;
                }
            SingletonMonoBehaviour<DailyChallengeManager>.Instance.wrongCharacter = true;
        }
        if (!IsComplete)
        {
            foreach (Condition obj in Objectives)
            {
                if (!obj.Evaluate())
                {
                    SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyCompleted = IsComplete;
                    return false;
                }
            }

            IsComplete = true;

            SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyCompleted = IsComplete;


            // On this path, completion grants the rewards immediately.
            ClaimRewards();
        }

        return true;
    }

    /// <summary>
    /// Claims all rewards.
    /// </summary>
    public void ClaimRewards()
    {
        if (IsComplete)
        {
            foreach (MissionReward reward in Rewards)
            {
                reward.Claim();
            }
        }
    }
}
