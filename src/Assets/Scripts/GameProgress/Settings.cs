/*
 * Holds the game's tuning values as public readonly fields with built-in defaults: speeds, timers,
 * pickup weights, missions, roulette tables, character prices, compliance age data and level
 * rewards. Values that belong together sit in parallel arrays matched by index, so the lengths and
 * order of each group must be kept in step. The only logic is a bounds-checked character price
 * lookup, reached either by enum or by raw id, and ToJSONString, which serializes the whole object
 * with Json.NET. Json.NET only writes into readonly fields that carry JsonProperty, so any values
 * loaded from JSON can reach only the marked fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class Settings
{
    /// <summary>
    /// Plain string identifiers; the defaults "0", "DefaultName" and "LocalVersion" are in place
    /// whenever nothing else sets these fields.
    /// </summary>
    [JsonProperty] public readonly string TestInstance = "0";
    [JsonProperty] public readonly string TestVariation = "0";
    [JsonProperty] public readonly string Name = "DefaultName";
    [JsonProperty] public readonly string FileVersion = "LocalVersion";

    #region Ads

    /// <summary>
    /// Lower and upper bound of one range, 3 to 5 by default; the pair only makes sense while the
    /// low value stays at or below the high one.
    /// </summary>
    [JsonProperty] public readonly int LowBoundaryRandomAd = 3;
    [JsonProperty] public readonly int HighBoundaryRandomAd = 5;

    #endregion

    #region Movement

    /// <summary>
    /// With these defaults the headstart speed is ten times the normal speed (10 against 1).
    /// </summary>
    [JsonProperty] public readonly float HeadstartSpeed = 10f;
    [JsonProperty] public readonly float NormalSpeed = 1f;

    #endregion

    #region Environment

    /// <summary>
    /// Period and delay values below are floats with no unit stated in this class; the near and far
    /// trees share a spawn delay of 5.5 but have different move delays, 6.5 and 9.
    /// </summary>
    [JsonProperty] public readonly int MatchesForTryCharacter = 3;
    [JsonProperty] public readonly float EnvironmentTransitionPeriod = 3f;
    [JsonProperty] public readonly float EnvironmentWaitForHidingTreesPeriod = 4.5f;
    [JsonProperty] public readonly float EnvironmentStaticPeriod = 8f;
    [JsonProperty] public readonly float NearTreeSpawnDelay = 5.5f;
    [JsonProperty] public readonly float NearTreeMoveDelay = 6.5f;
    [JsonProperty] public readonly float FarTreeSpawnDelay = 5.5f;
    [JsonProperty] public readonly float FarTreeMoveDelay = 9f;

    #endregion

    #region Pickups

    /// <summary>
    /// Eight relative weights summing to 138; read as shares of that total, an entry of 40 stands
    /// for 40/138, about 29 percent, and an entry of 4 for about 3 percent. The order must match
    /// whatever list of pickables indexes into it.
    /// </summary>
    [JsonProperty]
    public readonly int[] PickableWeights = { 40, 20, 10, 40, 4, 4, 10, 10 };
    /// <summary>
    /// Stored as a fraction, so 0.2 is a one-in-five chance.
    /// </summary>
    [JsonProperty] public readonly float PickupProbability = 0.2f;
    /// <summary>
    /// Has no initializer, so it is 0 unless set by loaded JSON.
    /// </summary>
    [JsonProperty] public readonly int CandyBonusCharacterPurchase;

    #endregion

    #region Score

    /// <summary>
    /// A rate per unit: a flight of 100 units at 0.25 gives 25 points.
    /// </summary>
    [JsonProperty] public readonly float PointsPerUnitFlown = 0.25f;

    #endregion

    #region Rewarded Videos

    /// <summary>
    /// The reward amount paired with its cooldown; 60 and 180 are plain ints with no unit stated
    /// here.
    /// </summary>
    [JsonProperty] public readonly int AdToCoinsReward = 20;
    [JsonProperty] public readonly int AdToCoinsCooldown = 60;
    [JsonProperty] public readonly int MultiplierBoostTime = 180;

    /// <summary>
    /// The cooldown 10800 is three times 3600, the value used below for the score multiplier
    /// cooldown.
    /// </summary>
    [JsonProperty] public readonly int FreeGiftReward = 3;
    [JsonProperty] public readonly int FreeGiftCooldown = 10800;

    /// <summary>
    /// Twelve missions whose first argument, the id, equals their array position, 0 to 11. Each
    /// Condition takes a property, a comparison, a threshold and a flag. The "travel" missions pass
    /// true as the flag, while the "reach" missions pass false with the same Distance Higher test.
    /// The "nocoins" missions add a second condition, Coins Equal 0, which must sit in the same
    /// condition list as the distance test. Every mission here grants both coins and experience.
    /// </summary>
    [JsonProperty]
    public readonly Mission[] Missions =
    {
        new Mission(0, "missions.distance.travel", new List<Condition>
        {
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 80f, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 10f),
        }),
        new Mission(1, "missions.distance.travel", new List<Condition>
        {
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 100f, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 20f),
        }),
        new Mission(2, "missions.distance.travel", new List<Condition>
        {
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 150f, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 30f),
            new MissionReward(MissionReward.RewardType.Experience, 60f),
        }),
        new Mission(3, "missions.distance.reach", new List<Condition>
        {
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 300f, false)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 20f),
        }),
        new Mission(4, "missions.distance.reach", new List<Condition>
        {
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 400f, false)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 80f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(5, "missions.distance.reach", new List<Condition>
        {
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 500f, false)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 120f),
            new MissionReward(MissionReward.RewardType.Experience, 60f),
        }),
        new Mission(6, "missions.distance.nocoins", new List<Condition>
        {
            new Condition(Condition.PropertyType.Coins, Condition.OperatorType.Equal, 0, false),
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 80f, false)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 10f),
            new MissionReward(MissionReward.RewardType.Experience, 20f),
        }),
        new Mission(7, "missions.distance.nocoins", new List<Condition>
        {
            new Condition(Condition.PropertyType.Coins, Condition.OperatorType.Equal, 0, false),
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 100f, false)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 40f),
            new MissionReward(MissionReward.RewardType.Experience, 30f),
        }),
        new Mission(8, "missions.distance.nocoins", new List<Condition>
        {
            new Condition(Condition.PropertyType.Coins, Condition.OperatorType.Equal, 0, false),
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 150f, false)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 80f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(9, "missions.collect.strawberries", new List<Condition>
        {
            new Condition(Condition.PropertyType.StrawberryPickUp, Condition.OperatorType.Higher, 3, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 10f),
        }),
        new Mission(10, "missions.collect.grapes", new List<Condition>
        {
            new Condition(Condition.PropertyType.GrapePickUp, Condition.OperatorType.Higher, 2, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 40f),
            new MissionReward(MissionReward.RewardType.Experience, 20f),
        }),
        new Mission(11, "missions.collect.pineapple", new List<Condition>
        {
            new Condition(Condition.PropertyType.PineapplePickUp, Condition.OperatorType.Higher, 1, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 60f),
            new MissionReward(MissionReward.RewardType.Experience, 10f),
        }),
    };

    /// <summary>
    /// The explicit size of 4 makes the compiler require exactly four initializers, so adding a
    /// daily mission means changing the size as well. Each one pairs SpecificCharacter Equal -1
    /// with a LastGame count Higher than 3 and lists a single coin reward of 0. This field has no
    /// JsonProperty, so as a readonly field Json.NET does not overwrite it from JSON; it is still
    /// written out by ToJSONString, since it is public.
    /// </summary>
    public readonly Mission[] DailyMissions = new Mission[4]
    {
        new Mission(0, "missions.collect.grapes",
            new List<Condition>()
            {
                new Condition(Condition.PropertyType.SpecificCharacter, Condition.OperatorType.Equal, -1, false),
                new Condition(Condition.PropertyType.GrapeLastGame, Condition.OperatorType.Higher, 3, true)
            }, new List<MissionReward>() { new MissionReward(MissionReward.RewardType.Coins, 0), }),
        new Mission(1, "missions.collect.pineapples",
            new List<Condition>()
            {
                new Condition(Condition.PropertyType.SpecificCharacter, Condition.OperatorType.Equal, -1, false),
                new Condition(Condition.PropertyType.PineappleLastGame, Condition.OperatorType.Higher, 3, true)
            }, new List<MissionReward>() { new MissionReward(MissionReward.RewardType.Coins, 0), }),
        new Mission(2, "missions.collect.shield",
            new List<Condition>()
            {
                new Condition(Condition.PropertyType.SpecificCharacter, Condition.OperatorType.Equal, -1, false),
                new Condition(Condition.PropertyType.ShieldLastGame, Condition.OperatorType.Higher, 3, true)
            }, new List<MissionReward>() { new MissionReward(MissionReward.RewardType.Coins, 0), }),
        new Mission(3, "missions.collect.strawberries",
            new List<Condition>()
            {
                new Condition(Condition.PropertyType.SpecificCharacter, Condition.OperatorType.Equal, -1, false),
                new Condition(Condition.PropertyType.StrawberryLastGame, Condition.OperatorType.Higher, 3, true)
            }, new List<MissionReward>() { new MissionReward(MissionReward.RewardType.Coins, 0), })
    };

    /// <summary>
    /// Eight onboarding missions with ids 0 to 7 matching their positions. Ids 0 to 6 each need one
    /// pickup of a kind, or more than 10 candies for id 3. Id 7 instead needs SpecificCharacter
    /// Equal 1 together with Distance Higher than 25, and gives only a coin reward of 0.
    /// </summary>
    [JsonProperty]
    public readonly Mission[] OnBoardingMissions =
    {
        new Mission(0, "missions.collect.strawberries", new List<Condition>
        {
            new Condition(Condition.PropertyType.StrawberryPickUp, Condition.OperatorType.Higher, 1, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 20f),
        }),
        new Mission(1, "missions.collect.grapes", new List<Condition>
        {
            new Condition(Condition.PropertyType.GrapePickUp, Condition.OperatorType.Higher, 1, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 40f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(2, "missions.collect.pineapple", new List<Condition>
        {
            new Condition(Condition.PropertyType.PineapplePickUp, Condition.OperatorType.Higher, 1, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 60f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(3, "missions.collect.candies", new List<Condition>
        {
            new Condition(Condition.PropertyType.CandyPickUp, Condition.OperatorType.Higher, 10, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(4, "missions.collect.cheese", new List<Condition>
        {
            new Condition(Condition.PropertyType.CheesePickup, Condition.OperatorType.Higher, 1, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(5, "missions.collect.chili", new List<Condition>
        {
            new Condition(Condition.PropertyType.ChiliPickup, Condition.OperatorType.Higher, 1, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(6, "missions.collect.shield", new List<Condition>
        {
            new Condition(Condition.PropertyType.ShieldPickUp, Condition.OperatorType.Higher, 1, true)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 20f),
            new MissionReward(MissionReward.RewardType.Experience, 40f),
        }),
        new Mission(7, "missions.distance.travel", new List<Condition>
        {
            new Condition(Condition.PropertyType.SpecificCharacter, Condition.OperatorType.Equal, 1, false),
            new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 25f, false)
        }, new List<MissionReward>
        {
            new MissionReward(MissionReward.RewardType.Coins, 0),
        })
    };

    /// <summary>
    /// Cooldown values: 1800 is half of 3600, the score multiplier cooldown.
    /// </summary>
    [JsonProperty] public readonly int MissionCooldown = 1800;
    [JsonProperty] public readonly int AdToScoreMultiplierReward = 3;
    [JsonProperty] public readonly int AdToScoreMultiplierCooldown = 3600;

    #endregion

    #region Roulette

    /// <summary>
    /// A separate value from RouletteCost further down (50 here against 30 there); the two are not
    /// tied together.
    /// </summary>
    [JsonProperty] public readonly int SpinRouletteCost = 50;

    #endregion

    #region Character

    /// <summary>
    /// Price per character id, indexed from 0: 19 entries, id 0 free, id 8 costing 75 and ids 9 to
    /// 18 costing 100. GetCharacterCost reads this array, and any id past the end falls back to
    /// 100.
    /// </summary>
    [JsonProperty]
    public readonly int[] CharacterCost =
    {
        0,
        3,
        10,
        20,
        30,
        40,
        50,
        50,
        75,
        100,
        100,
        100,
        100,
        100,
        100,
        100,
        100,
        100,
        100
    };

    #endregion

    #region Pickups
    /// <summary>
    /// Pickup values and durations. HeadstartDuration is an int while ChilliTime and CheeseTime are
    /// floats; both of those default to 11.
    /// </summary>
    [JsonProperty] public readonly int SmallPointPickup = 10;
    [JsonProperty] public readonly int MediumPointPickup = 20;
    [JsonProperty] public readonly int BigPointPickup = 30;
    [JsonProperty] public readonly int CoinPickup = 1;
    [JsonProperty] public readonly int RevivePickup = 1;
    [JsonProperty] public readonly int HeadstartPickup = 1;
    [JsonProperty] public readonly int HeadstartDuration = 208;
    [JsonProperty] public readonly int ShieldPickupDuration = 7;
    [JsonProperty] public readonly float ChilliTime = 11f;
    [JsonProperty] public readonly float CheeseTime = 11f;
    #endregion

    /// <summary>
    /// Three coin pack amounts, each five times the one before it.
    /// </summary>
    [JsonProperty] public readonly int CoinPack1 = 1000;
    [JsonProperty] public readonly int CoinPack2 = 5000;
    [JsonProperty] public readonly int CoinPack3 = 25000;

    #region LevelsWeights

    /// <summary>
    /// Each amounts array is paired index by index with the weights array below it: 1 goes with 47,
    /// 5 with 15, 10 with 3. Out of a total of 65, a single item carries 47/65 of the weight, about
    /// 72 percent. Both arrays of a pair must keep the same length.
    /// </summary>
    [JsonProperty] public readonly int[] RouletteReviveTokensAmounts = { 1, 5, 10 };
    [JsonProperty] public readonly int[] RouletteReviveTokensWeights = { 47, 15, 3 };

    [JsonProperty] public readonly int[] RouletteHeadstartsAmounts = { 1, 5, 10 };
    [JsonProperty] public readonly int[] RouletteHeadstartsWeights = { 47, 15, 3 };

    [JsonProperty] public readonly int[] RouletteCharacterTokensAmounts = { 1, 5, 10 };
    [JsonProperty] public readonly int[] RouletteCharacterTokensWeights = { 47, 15, 3 };

    /// <summary>
    /// One entry per character slot, each set to 1; it is a separate array from CharacterCost and
    /// is not length-checked against it.
    /// </summary>
    [JsonProperty]
    public readonly int[] CharactersAvailable =
    {
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1
    };
    #endregion


    /// <summary>
    /// Four three-entry weight tables. Their totals are 247, 221, 247 and 247, so the same number
    /// (for example 52) carries a different share in each table. costInterval has four entries, as
    /// many as there are tables.
    /// </summary>
    [JsonProperty] public readonly int[] firstRouletteWeights = { 91, 78, 78 };
    [JsonProperty] public readonly int[] secondRouletteWeights = { 117, 52, 52 };
    [JsonProperty] public readonly int[] thirdRouletteWeights = { 156, 65, 26 };
    [JsonProperty] public readonly int[] forthRouletteWeights = { 169, 52, 26 };
    [JsonProperty] public readonly int[] costInterval = { 30, 60, 200, 800 };
    [JsonProperty] public readonly int RouletteCost = 30;

    /// <summary>
    /// Six amounts per roulette tier, rising from single digits in the first to 29–59 in the
    /// fourth. Each tier must keep six entries so the same position refers to the same reward slot.
    /// </summary>
    [JsonProperty] public readonly int[] FirstRoulleteAmountRewards = { 1, 2, 1, 1, 1, 1 };

    [JsonProperty] public readonly int[] SecondRouletteAmountRewards = { 4, 6, 2, 4, 2, 4 };

    [JsonProperty] public readonly int[] ThirdRouletteAmountRewards = { 16, 24, 6, 16, 8, 15 };

    [JsonProperty] public readonly int[] FourtRouletteAmountRewards = { 42, 58, 42, 59, 42, 29 };
    /// <summary>
    /// Read as a multiplier, 3 tokens would turn into 15 candies.
    /// </summary>
    [JsonProperty] public readonly int tokenToCandyMultiplier = 5;

    /// <summary>
    /// Three fixed reward amounts given together under the same fb prefix.
    /// </summary>
    [JsonProperty] public readonly int fbRewardCandies = 600;
    [JsonProperty] public readonly int fbRewardHeadStart = 10;
    [JsonProperty] public readonly int fbRewardRevives = 10;

    /// <summary>
    /// Timer and threshold ints; 3600 matches the score multiplier cooldown above.
    /// </summary>
    [JsonProperty] public readonly int doubleTokensTimer = 3600;
    [JsonProperty] public readonly int freeSpinVideoTimer = 50;
    [JsonProperty] public readonly int minimumScoreToDaily = 30;

    /// <summary>
    /// 86400 is 24 × 3600, the same scale as the other timer values in this class.
    /// </summary>
    [JsonProperty] public readonly int DailyChallengeTimer = 86400;
    [JsonProperty] public readonly int DailyChallengeCandyReward = 60;
    [JsonProperty] public readonly int DailyChallengeHeadStartReward = 2;
    [JsonProperty] public readonly int DailyChallengeReviveReward = 2;

    #region COPPA

    /// <summary>
    /// Two entries, each with two labels and two ints. The second is labelled "Default"; keep it
    /// present alongside any region-specific entries.
    /// </summary>
    [JsonProperty]
    public readonly COPPAData[] COPPADataSettings =
    {
        new COPPAData("EEUU", "US", 13, 17),
        new COPPAData("Default", "Default", 16, 18)
    };

    #endregion

    #region Rank Reward

    /// <summary>
    /// A list of pairs rather than a dictionary, so the same reward type can appear many times and
    /// the list position gives the order: the first entry is one Token, the third is 40 Candy.
    /// There is no JsonProperty here, so JSON input does not replace this readonly list, but
    /// ToJSONString writes it out because it is public.
    /// </summary>
    public readonly List<KeyValuePair<LevelReward, int>> LevelRewards = new List<KeyValuePair<LevelReward, int>>
    {
        new KeyValuePair<LevelReward, int>(LevelReward.Token, 1),
        new KeyValuePair<LevelReward, int>(LevelReward.headstart, 1), new KeyValuePair<LevelReward, int>
            (LevelReward.Candy, 40),
        new KeyValuePair<LevelReward, int>(LevelReward.Token, 1), new KeyValuePair<LevelReward, int>
            (LevelReward.Token, 1),
        new KeyValuePair<LevelReward, int>(LevelReward.Lives, 1), new KeyValuePair<LevelReward, int>
            (LevelReward.Candy, 60),
        new KeyValuePair<LevelReward, int>(LevelReward.headstart, 2), new KeyValuePair<LevelReward, int>
            (LevelReward.Token, 1),
        new KeyValuePair<LevelReward, int>(LevelReward.Candy, 80), new KeyValuePair<LevelReward, int>
            (LevelReward.headstart, 2),
        new KeyValuePair<LevelReward, int>(LevelReward.Lives, 2), new KeyValuePair<LevelReward, int>
            (LevelReward.Lives, 3),
        new KeyValuePair<LevelReward, int>(LevelReward.Token, 1), new KeyValuePair<LevelReward, int>
            (LevelReward.Candy, 90),
        new KeyValuePair<LevelReward, int>(LevelReward.Candy, 100), new KeyValuePair<LevelReward, int>
            (LevelReward.headstart, 3),
        new KeyValuePair<LevelReward, int>(LevelReward.Lives, 4), new KeyValuePair<LevelReward, int>
            (LevelReward.Token, 1),
        new KeyValuePair<LevelReward, int>(LevelReward.Lives, 5), new KeyValuePair<LevelReward, int>
            (LevelReward.Candy, 110),
        new KeyValuePair<LevelReward, int>(LevelReward.headstart, 5), new KeyValuePair<LevelReward, int>
            (LevelReward.Candy, 120),
        new KeyValuePair<LevelReward, int>(LevelReward.Token, 2), new KeyValuePair<LevelReward, int>
            (LevelReward.Token, 3)
    };
    #endregion

    #region Utils

    /// <summary>
    /// Casts the enum to its underlying int and delegates, so prices follow the enum's numeric
    /// values, not the order of its names; inserting or renumbering an enum member moves every
    /// later character to a different price.
    /// </summary>
    public int GetCharacterCost(CharacterType character)
    {
        var characterId = (int) character;
        return GetCharacterCost(characterId);
    }

    /// <summary>
    /// The shared lookup used by both overloads.
    /// </summary>
    public int GetCharacterCost(int characterID)
    {
        // Rejects negative ids and ids at or past the array length, so nothing can throw
        // IndexOutOfRangeException. With the default 19 entries, id 18 returns 100 from the array
        // and id 19 or -1 returns 100 from this branch.
        if (characterID < 0 || characterID >= CharacterCost.Length)
        {
            // Everything else returns just 100 for safety
            return 100;
        }

        return CharacterCost[characterID];
    }

    /// <summary>
    /// Json.NET's default mode includes every public field, marked or not, so DailyMissions and
    /// LevelRewards appear in the output alongside the JsonProperty fields.
    /// </summary>
    public string ToJSONString()
    {
        return JsonConvert.SerializeObject(this);
    }

    #endregion
}
