/*
 * Each objective compares one game statistic, read through MissionManager.GetProperty, against
 * Value using Operator. Evaluate turns the raw reading into the number that is compared and stores
 * it in registeredValue. For incremental objectives that number is a running total; for Higher and
 * Lower it is the best reading so far; for Equal it is the raw reading. GetCurrentValue reports
 * progress for display from the stored number or the live reading, depending on the
 * MissionManager.wrongCharacter flag.
 */
using System;
using UnityEngine;

// Defines an objective of a mission.
[Serializable]
public class Condition {

    // Defines all properties that can be evaluated.
    public enum PropertyType
    {
        Distance,
        Coins,
        Times,
        NearDeath,
        ReviveTokensPicked,
        PointsPicked,
        HeadstartUsed,
        HeadstartPicked,
        DistanceWithoutCoins,
        SpecificCharacter,
        GrapePickUp,
        CandyPickUp,
        PineapplePickUp,
        StrawberryPickUp,
        ShieldPickUp,
        SweetItemsPickUp,
        SameTimePowerUps,
        DifferentCharactersPickItem,
        TimesPlayed,
        AllCharacters,
        TotalCandiesCaught,
        TotalPineapples,
        TotalStrawberries,
        TotalGrapes,
        ChiliPickup,
        CheesePickup,
        CandyLastGame,
        StrawberryLastGame,
        GrapeLastGame,
        PineappleLastGame,
        ShieldLastGame,
        CheeseLastGame,
        ChiliLastGame
    }
    
    /// <summary>
    /// Higher passes at or above Value and Lower at or below it, so both bounds are inclusive.
    /// </summary>
    public enum OperatorType
    {
        Higher,
        Lower,
        Equal
    }

    public PropertyType Property;
    public OperatorType Operator;
    public float Value;
    /// <summary>
    /// When true, Evaluate adds each reading to registeredValue instead of keeping the best one.
    /// </summary>
    public bool Incremental;

    /// <summary>
    /// Progress carried between evaluations; it is hidden in the inspector but saved with the
    /// mission's JSON.
    /// </summary>
    [HideInInspector]
    public float registeredValue;

    /// <summary>
    /// The defaults give a non-incremental objective of reaching 100 on the Distance property.
    /// </summary>
    public Condition()
    {
        Property = Condition.PropertyType.Distance;
        Operator = OperatorType.Higher;
        Value = 100;
        Incremental = false;
    }

    public Condition(PropertyType propertyType, OperatorType operatorType, float objectiveValue, bool isIncremental)
    {
        Property = propertyType;
        Operator = operatorType;
        Value = objectiveValue;
        Incremental = isIncremental;
    }

    /// <summary>
    /// Method to use always when you want to pick
    /// the current value to show in UI.
    /// </summary>
    public float GetCurrentValue(bool fromAchievement)
    {
        // Achievement display always uses the live reading and ignores stored progress.
        if (fromAchievement)
        {
            return Convert.ToSingle(SingletonMonoBehaviour<MissionManager>.Instance.GetProperty(Property));
        }
        else
        {
            // When wrongCharacter is false, and for incremental objectives, the stored progress is
            // shown.
            if (SingletonMonoBehaviour<MissionManager>.Instance.wrongCharacter == false)
            {
                return registeredValue;
            }
            else
            {
                if (Incremental)
                {
                    return registeredValue;
                }
                else
                {
                    // Shows the larger of the live reading and the stored best, e.g. live 140
                    // against stored 90 shows 140.
                    if (Convert.ToSingle(SingletonMonoBehaviour<MissionManager>.Instance.GetProperty(Property)) > registeredValue)
                    {
                        return Convert.ToSingle(SingletonMonoBehaviour<MissionManager>.Instance.GetProperty(Property));
                    }
                    else
                    {
                        return registeredValue;
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Evaluates the objective condition.
    /// </summary>
    public bool Evaluate()
    {
        // Get the property's value.
        float propertyValue = Convert.ToSingle(SingletonMonoBehaviour<MissionManager>.Instance.GetProperty(Property));

        // Each call changes registeredValue, so calling Evaluate again in the same game counts the
        // reading again for incremental objectives.
        if (Incremental)
        {
            // Distance adds only the gain since the stored LastGameScore and then moves that mark:
            // with stored progress 300, mark 0 and score 500, progress becomes 800 and the mark
            // becomes 500.
            if (Property == PropertyType.Distance)
            {
                registeredValue += (propertyValue - SingletonMonoBehaviour<StatisticsManager>.Instance.LastGameScore);
                SingletonMonoBehaviour<StatisticsManager>.Instance.LastGameScore = (int)propertyValue;
                propertyValue = registeredValue;
            }
            else
            {
                registeredValue += propertyValue;
                propertyValue = registeredValue;
            }
        }
        else
        {
            // Higher and Lower compare the best reading seen so far: with Value 100, a stored best
            // of 120 and a current 80, 120 is compared and the objective passes.
            if (Operator != OperatorType.Equal)
            {
                if(propertyValue > registeredValue)
                {
                    registeredValue = propertyValue;
                }
                else
                {
                    propertyValue = registeredValue;
                }
            }            
        }

        // Evaluate the condition.
        switch (Operator)
        {
            case OperatorType.Higher:
                return propertyValue >= Value;
            case OperatorType.Lower:
                return propertyValue <= Value;
            // Equal uses exact float equality, so it suits whole-number statistics.
            case OperatorType.Equal:
                return propertyValue == Value;
            default:
                return false;
        }
    }
}
