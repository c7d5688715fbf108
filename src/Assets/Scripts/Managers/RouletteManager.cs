/*
 * Draws roulette rewards from cumulative weight tables built from the online settings and applies
 * them to the player's statistics. GenerateReward first rebuilds the list of winnable characters,
 * then rebuilds both weight tables, picks an entry by drawing an integer against the running
 * weight totals, and for a character token picks a locked character in a second draw whose
 * percentages favour characters with fewer tokens left. Token amounts above what a character still
 * needs are banked in StatisticsManager.TokensLeft, which TokenToCandy later turns into coins.
 * OpenReward then applies the reward after a delay through the Scheduler and logs it to analytics.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ArrayExtentions;
using System;

/// <summary>
/// Manage Roulette wheel, this is idea how it works:
/// - Every reward has its own weight, accumulated from the online settings
/// - When a character token is won, the character is chosen among the locked ones,
/// characters with fewer tokens left have a higher chance to be chosen
/// </summary>
public class RouletteManager : SingletonMonoBehaviour<RouletteManager>
{
    [SerializeField]
    private TextAsset rouletteChanceWeight;

    [SerializeField]
    private TextAsset rouletteAllCharactersBoughtChanceWeight;

    [SerializeField]
    private TextAsset rouletteUnfairUser;

    /// <summary>
    /// Delay in seconds that OpenReward passes to AddReward before the reward reaches the
    /// statistics.
    /// </summary>
    [SerializeField]
    private float addCoinsDelay = 0.3f;

    /// <summary>
    /// Searched by name in GetPrefabByName, usually with one of the static name strings declared
    /// below.
    /// </summary>
    [SerializeField]
    private GameObject[] prefabsForRoulette;

    [SerializeField]
	private CharacterType firstWinsCharacterType;

	private RouletteRewardInfo currentRewardInfo;
    /// <summary>
    /// Cached in Awake and used inside the delayed Scheduler callbacks, so Awake must run before
    /// any reward is opened.
    /// </summary>
    private StatisticsManager statisticsManager;

    /// <summary>
    /// List that keeps weightsInfo for DefaultRoulette with all characters bought
    /// </summary>
    private List<RouletteRewardInfo> weightsInfo = new List<RouletteRewardInfo>();

    /// <summary>
    ///  List that keeps weightsInfo for all rewards 
    /// </summary>
    private List<RouletteRewardInfo> NewWeightsInfo = new List<RouletteRewardInfo>();

    /// <summary>
    /// List of characters that can appear on Roulette
    /// </summary>
    private List<ShopItemCharacter> characters = new List<ShopItemCharacter>();

    /// <summary>
    /// List that keeps weightsInfo for every character
    /// </summary>
    private List<float> characterWheights = new List<float>(); 
    /// <summary>
    /// Percentages from 0 to 100, one per entry of ShopManager.CharacterLocked and in the same
    /// order, filled by CharProbability and read by GetRewardCharacter.
    /// </summary>
    private List<float> charProbabilites = new List<float>();


    /// <summary>
    /// Total characters tokens, needed for chances.
    /// </summary>
    private float totalTokens = 0f;

    /// <summary>
    /// The tokens left for current character.
    /// </summary>
    private float characterTokensLeft = 0f;

    /// <summary>
    /// The character weight.
    /// </summary>
    private float charWeight = 0f;

    /// <summary>
    /// The total character weights.
    /// </summary>
    private float totalCharWeights = 0f;

    /// <summary>
    /// The character probability.
    /// </summary>
    private float charProbability = 0f;


    /// <summary>
    /// The actual character in the list 
    /// </summary>
    private ShopItemCharacter actualCharacter;

    /// <summary>
    /// The character rewarded
    /// </summary>
    private ShopItemCharacter charRewarded;

    /// <summary>
    /// True if giving cndy
    /// </summary>
    public bool givingCandies = false;

    /// <summary>
    /// OpenReward falls back to this value when it gets no argument, so it holds the result of the
    /// latest GenerateReward call.
    /// </summary>
    public RouletteRewardInfo CurrentRewardInfo
    {
        get
        {
            return currentRewardInfo;
        }
        set
        {
            currentRewardInfo = value;
        }
    }

    /// <summary>
    /// Checks if there is avalaible characters
    /// </summary>
    /// <returns><c>true</c> if there is avalaible characters; otherwise, <c>false</c>.</returns>
    public bool IsAvalaibleCharacters
    {
        get
        {
            // Depends on the characters list, which only CheckCharacters fills, so it reads false
            // until CheckCharacters has run.
            return characters.Count > 0;
        }
    }

    protected override void Awake()
    {
        // CheckCharacters has not run yet, so the characters list is still empty here and both
        // tables are built without character-token entries.
        statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        InitializeWeights(IsAvalaibleCharacters);
        NewRouletteWeights(IsAvalaibleCharacters);
        base.Awake();
    }

    /// <summary>
    /// Generates the candy rewardInfo, calling CheckCharacters to manage Roulette,
    /// </summary>
    /// <returns>Character to Spin.</returns>
    public RouletteRewardInfo GenerateReward()
    {
        //Chacking chranges available
        CheckCharacters();
        // Both tables are rebuilt after CheckCharacters so that character entries appear only
        // while some character can still be won.
        InitializeWeights(IsAvalaibleCharacters);
        NewRouletteWeights(IsAvalaibleCharacters);

        // Default pick, kept if no cumulative weight reaches the drawn index.
        currentRewardInfo = NewWeightsInfo[0];

        //Generates wheel index reward
        int wheelIndex = UnityEngine.Random.Range(1, NewWeightsInfo[NewWeightsInfo.Count - 1].weight + 1);


        // Picks the first entry whose running total is at least the draw; with weights 50, 30 and
        // 20 the totals are 50, 80 and 100, so a draw of 65 selects the second entry.
        for (int i = 0; i < NewWeightsInfo.Count; i++)
        {
            if (wheelIndex <= NewWeightsInfo[i].weight)
            {
                currentRewardInfo = NewWeightsInfo[i];
                break;
            }
        }
          
		// When the Catacopter is among the winnable characters and also in
		// ShopManager.AvailableCharacters, the drawn entry is turned into a Catacopter token
		// whatever type was drawn.
		if (SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters.Contains(characters.Find(character => character.CharacterType == CharacterType.Catacopter)))
        {
            // currentRewardInfo refers to an entry of NewWeightsInfo, so this changes that entry;
            // the table is rebuilt at the start of the next GenerateReward call.
            currentRewardInfo.type = RouletteRewardType.CharacterToken;
            currentRewardInfo.character = characters.Find(character => character.CharacterType == CharacterType.Catacopter);
            CalculateTokens();
        }

        else if (currentRewardInfo.type == RouletteRewardType.CharacterToken && IsAvalaibleCharacters)
        {
            // Refreshes charProbabilites, which GetRewardCharacter reads, so it has to run just
            // before the character is picked.
            TotalAvailableCharacterTokens();
            currentRewardInfo.character = GetRewardCharacter;
            CalculateTokens();
        }
      
		return currentRewardInfo;
    }

    /// <summary>
    /// Clamps the token quantity to what the chosen character still needs and banks the rest; with
    /// cost 100, 90 tokens owned and 15 won, the limit is 10, 5 go to TokensLeft and the quantity
    /// becomes 10.
    /// </summary>
    private void CalculateTokens()
    {
        var limit = GetTokensLimit(currentRewardInfo.character);

        SingletonMonoBehaviour<StatisticsManager>.Instance.TokensLeft = SingletonMonoBehaviour<StatisticsManager>.Instance.TokensLeft + Mathf.Max(0, currentRewardInfo.quantity - limit);

        if (currentRewardInfo.quantity > limit)
        {
            CurrentRewardInfo.quantity = limit;
        }

        // A limit above the won quantity adds nothing, because Mathf.Max floors the surplus at
        // zero; this keeps TokensLeft from going below zero.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.TokensLeft < 0)
        {
            SingletonMonoBehaviour<StatisticsManager>.Instance.TokensLeft = 0;
        }
    }

    /// <summary>
    /// Converts the banked surplus tokens into coins and empties the bank; 5 tokens with a
    /// multiplier of 20 give 100 coins, which are also returned.
    /// </summary>
    public int TokenToCandy()
    {
        int candies = SingletonMonoBehaviour<StatisticsManager>.Instance.TokensLeft * OnlineSettingsManager.Settings.tokenToCandyMultiplier;
        SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += candies;
        SingletonMonoBehaviour<StatisticsManager>.Instance.TokensLeft = 0;
        return candies;
    }

    private int GetTokensLimit(ShopItemCharacter character)
    {
        // Tokens still needed to complete the character: its cost from the online settings minus
        // the tokens it already has.
        return OnlineSettingsManager.Settings.GetCharacterCost(character.ID) - character.CharacterTokens;
    }

    /// <summary>
    /// Randomly generates a character and returns it
    /// </summary>
    /// <value>The get reward character.</value>
    private ShopItemCharacter GetRewardCharacter
    {
        get
        {
            // Float Random.Range includes both ends, matching percentages that add up to about
            // 100.
            float charWheelIndex = UnityEngine.Random.Range(0f, 100f);
            int indexChar = 0;
            float charIndexComparation = 0f;

            // Walks the running sum of percentages; with 20, 30 and 50 a draw of 45 passes 20 and
            // stops at 50, choosing index 1.
            for (int i = 0; i < SingletonMonoBehaviour<ShopManager>.Instance.CharacterLocked.Count; i++)
            {
                charIndexComparation += charProbabilites[i];

                if (charWheelIndex <= charIndexComparation)
                {

                    // If rounding leaves the running sum just under the draw, no break happens and
                    // index 0 is kept.
                    indexChar = i;
                    break;

                }
            }

            // Indexes CharacterLocked, not the filtered characters list, since charProbabilites
            // was built over CharacterLocked.
            charRewarded = SingletonMonoBehaviour<ShopManager>.Instance.CharacterLocked[indexChar];


            return charRewarded;
        }
    }


    /// <summary>
    /// Calculates Chances of each Character
    /// </summary>
    public void TotalAvailableCharacterTokens()
    {
        // Reset so repeated calls do not add onto the previous total.
        totalTokens = 0f;

        for (int i = 0; i < SingletonMonoBehaviour<ShopManager>.Instance.CharacterLocked.Count; i++)
        {
            totalTokens += CharacterTokensLeft(i);
        }
        // Starts the chain that fills characterWheights and then charProbabilites.
        CharacterWheight(totalTokens);
    }

    /// <summary>
    /// Calculates each Character wheight
    /// </summary>
    /// <param name="totalTokens">Total tokens.</param>
    public void CharacterWheight(float totalTokens)
    {

        totalCharWeights = 0f;
        characterWheights.Clear();
        for (int i = 0; i < SingletonMonoBehaviour<ShopManager>.Instance.CharacterLocked.Count; i++)
        {
            // The weight is inversely proportional to the tokens left; with 10 and 40 left the
            // total is 50, giving weights 5 and 1.25.
            charWeight = totalTokens / CharacterTokensLeft(i);
            totalCharWeights += charWeight;
            characterWheights.Add(charWeight);

        }

        // Continuing the example, the weights 5 and 1.25 total 6.25, which becomes 80% and 20%.
        CharProbability(characterWheights);
    }

    /// <summary>
    /// Calcultates the % of each character to be rewarded 
    /// </summary>
    /// <returns>The probability.</returns>
    public List<float> CharProbability(List<float> characterWheights)
    {

        charProbabilites.Clear();

        for (int i = 0; i < characterWheights.Count; i++)
        {
            // Relies on totalCharWeights set by CharacterWheight just before, so this method is
            // only meaningful when called from there.
            charProbability = (characterWheights[i] / totalCharWeights) * 100;
            charProbabilites.Add(charProbability);

        }
        return charProbabilites;
    }

    /// <summary>
    /// Gets the character tokens left for this reward
    /// </summary>
    /// <returns>The tokens left.</returns>
    /// <param name="i">The index.</param>
    public int CharacterTokensLeft(int i)
    {
        var id = SingletonMonoBehaviour<ShopManager>.Instance.CharacterLocked[i].ID;
        // Also overwrites actualCharacter on every call as a side effect.
        actualCharacter = SingletonMonoBehaviour<ShopManager>.Instance.CharacterLocked[i];
        // Same formula as GetTokensLimit, applied by index into CharacterLocked.
        int TokensLeft = (OnlineSettingsManager.Settings.GetCharacterCost(id)) - actualCharacter.CharacterTokens;
                       
              
        return TokensLeft;
    }

    /// <summary>
    /// Adds the current reward to the statistics of the user with a small delay,
    /// stores it as the last reward and logs the roulette event
    /// </summary>
    public void OpenReward(RouletteRewardInfo info = null)
    {
        if (info == null)
        {
            // With no argument, the reward from the latest GenerateReward call is opened.
            info = CurrentRewardInfo;
        }
        AddReward(info, addCoinsDelay);
        // Text such as "Headstart x3", built from the enum name and quantity, is stored as the
        // last reward and sent to analytics.
        var rewardText = string.Format("{0} x{1}", info.type, info.quantity);
        SingletonMonoBehaviour<StatisticsManager>.Instance.LastReward = rewardText;
        var rouletteAdobeData = new Dictionary<string, object>
        {
            {"Result", rewardText},
            {"CoinsBeforeSpins", SingletonMonoBehaviour<StatisticsManager>.Instance.Coins + SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost},
            {"RewardsGained_" + info.type, info.quantity}
        };

        SingletonMonoBehaviour<AnalyticsManager>.Instance.LogEvent("RouletteEvent", rouletteAdobeData);
    }

    public RouletteRewardInfo GetRandomCharacter()
    {
        // Stays null when no character can be won, so callers must handle a null result.
        RouletteRewardInfo rewardInfo = null;
        if (IsAvalaibleCharacters)
        {
            // Weight 0 and quantity 1: a single token for a character picked uniformly from the
            // winnable list, outside the weighted draw.
            rewardInfo = new RouletteRewardInfo(0, 1, RouletteRewardType.CharacterToken);
            rewardInfo.character = characters.RandomObject();
        }
        return rewardInfo;
    }

    public static string ROULETTE_MANAGER_EFFECT_COINS_SMALL_NAME = "VFX_GUI_Roulette_win_coins_Small_0";
    public static string ROULETTE_MANAGER_EFFECT_COINS_MEDIUM_NAME = "VFX_GUI_Roulette_win_coins_Medium_0";
    public static string ROULETTE_MANAGER_EFFECT_COINS_LARGE_NAME = "VFX_GUI_Roulette_win_coins_Large_0";
	/// <summary>
	/// The ordinary and premium character effect names are the same string, so both resolve to the
	/// same prefab.
	/// </summary>
	public static string ROULETTE_MANAGER_EFFECT_CHARACTER_ORDINARY_NAME = "VFX_GUI_Shop_buy_character_0";
	public static string ROULETTE_MANAGER_EFFECT_CHARACTER_PREMIUM_NAME = "VFX_GUI_Shop_buy_character_0";
    public static string ROULETTE_MANAGER_COINS_SMALL_NAME = "GUI_Roulette_coins_0";
    public static string ROULETTE_MANAGER_COINS_MEDIUM_NAME = "GUI_Roulette_coins_2";
    public static string ROULETTE_MANAGER_COINS_LARGE_NAME = "GUI_Roulette_coins_4";
    public static string ROULETTE_MANAGER_HEADSTART_NAME = "headstart";
    public static string ROULETTE_MANAGER_REVIVE_NAME = "heart_revive_stylized";

    /// <summary>
    /// Scans every prefab without stopping early, so if several share a name the last one wins;
    /// returns null when none matches.
    /// </summary>
    public GameObject GetPrefabByName(string name)
    {
        GameObject result = null;
        foreach (var prefab in prefabsForRoulette)
        {
            if (prefab.name == name)
            {
                result = prefab;
            }
        }
        return result;
    }

    /// <summary>
    /// Initialize weights for Roulette without the characters,for the default Roulette Wheel
    /// </summary>
    /// <param name="areCharactersAvailable">If set to <c>true</c> are characters available.</param>
    private void InitializeWeights(bool areCharactersAvailable)
    {
        // Cleared first because GenerateReward calls this again for every spin.
        weightsInfo.Clear();

        int weight = 0;
        int quantity = 0;

        // Weights add up across all reward types, so each entry stores a running total and the
        // last entry holds the sum of all weights.
        if (areCharactersAvailable)
        {
            /* This adds character rewards only when if there's any character to win */
            for (int i = 0; i < OnlineSettingsManager.Settings.RouletteCharacterTokensAmounts.Length; i++)
            {
                // Loop length comes from the Amounts array, so the matching Weights array must be
                // at least as long.
                weight += OnlineSettingsManager.Settings.RouletteCharacterTokensWeights[i];
                quantity = OnlineSettingsManager.Settings.RouletteCharacterTokensAmounts[i];
                this.weightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.CharacterToken));
            }
        }

        for (int i = 0; i < OnlineSettingsManager.Settings.RouletteReviveTokensAmounts.Length; i++)
        {
            weight += OnlineSettingsManager.Settings.RouletteReviveTokensWeights[i];
            quantity = OnlineSettingsManager.Settings.RouletteReviveTokensAmounts[i];
            this.weightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.ReviveToken));
        }

        for (int i = 0; i < OnlineSettingsManager.Settings.RouletteHeadstartsAmounts.Length; i++)
        {
            weight += OnlineSettingsManager.Settings.RouletteHeadstartsWeights[i];
            quantity = OnlineSettingsManager.Settings.RouletteHeadstartsAmounts[i];
            this.weightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.Headstart));
        }

        // Fallback when the settings give no entries: two entries with totals 1 and 2, an even
        // chance of one revive token or one headstart.
        if (weightsInfo.Count <= 0)
        {
            this.weightsInfo.Add(new RouletteRewardInfo(1, 1, RouletteRewardType.ReviveToken));
            this.weightsInfo.Add(new RouletteRewardInfo(2, 1, RouletteRewardType.Headstart));
        }
        // Resets the current reward to the first table entry.
        currentRewardInfo = this.weightsInfo[0];
    }

    /// <summary>
    /// Initilize weights for Roulette with more rewards,  for the Roulette Wheel 
    /// when user spins every Roulette but the first one.
    /// </summary>
    /// <param name="areCharactersAvailable">If set to <c>true</c> are characters available.</param>
    private void NewRouletteWeights(bool areCharactersAvailable)
    {
        // The running weight starts at zero and grows across all entries, as in InitializeWeights.
        NewWeightsInfo.Clear();

        int weight = 0;
        int quantity = 0;

        if (areCharactersAvailable)
        {
            /* This adds character rewards only when if there's any character to win */
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.ClaimingRewards)
            {
                // Index 0 is character tokens, 1 revive tokens and 2 headstarts; weights beyond
                // index 2 still raise the running total but add no entry.
                for (int i = 0; i < OnlineSettingsManager.Settings.firstRouletteWeights.Length; i++)
                {
                    weight += OnlineSettingsManager.Settings.firstRouletteWeights[i];

                    switch (i)
                    {
                        case 0:
                            // FirstRoulleteAmountRewards holds min and max pairs per reward type;
                            // integer Random.Range excludes the max, so the pair 2 and 5 yields 2
                            // to 4.
                            quantity = UnityEngine.Random.Range(OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[0], OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[1]);
                            this.NewWeightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.CharacterToken));
                            break;
                        case 1:
                            quantity = UnityEngine.Random.Range(OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[2], OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[3]);
                            this.NewWeightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.ReviveToken));
                            break;
                        case 2:
                            quantity = UnityEngine.Random.Range(OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[4], OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[5]);
                            this.NewWeightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.Headstart));
                            break;
                        default:
                            break;
                    }
                }
            }
            else 
            {
				// Builds the same table as the ClaimingRewards branch above.
				for (int i = 0; i < OnlineSettingsManager.Settings.firstRouletteWeights.Length; i++)
				{
					weight += OnlineSettingsManager.Settings.firstRouletteWeights[i];

					switch (i)
					{
						case 0:
							quantity = UnityEngine.Random.Range(OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[0], OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[1]);
							this.NewWeightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.CharacterToken));
							break;
						case 1:
							quantity = UnityEngine.Random.Range(OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[2], OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[3]);
							this.NewWeightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.ReviveToken));
							break;
						case 2:
							quantity = UnityEngine.Random.Range(OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[4], OnlineSettingsManager.Settings.FirstRoulleteAmountRewards[5]);
							this.NewWeightsInfo.Add(new RouletteRewardInfo(weight, quantity, RouletteRewardType.Headstart));
							break;
						default:
							break;
					}
				}
            }
          
		}
        else if (NewWeightsInfo.Count <= 0)
        {

            if (SingletonMonoBehaviour<StatisticsManager>.Instance.ClaimingRewards) 
            {
                // Weights 1 and 2 give an even chance between the two entries, each with a
                // quantity of 1 or 2.
                this.NewWeightsInfo.Add(new RouletteRewardInfo(1, UnityEngine.Random.Range(1, 3), RouletteRewardType.ReviveToken));
                this.NewWeightsInfo.Add(new RouletteRewardInfo(2, UnityEngine.Random.Range(1, 3), RouletteRewardType.Headstart));
                // Returns early so the cost-based tiers below are skipped while rewards are being
                // claimed.
                return;
            }

            else if (SingletonMonoBehaviour<StatisticsManager>.Instance.CostbeforeRemove < OnlineSettingsManager.Settings.costInterval[1])
            {                
                this.NewWeightsInfo.Add(new RouletteRewardInfo(1, UnityEngine.Random.Range(1, 3), RouletteRewardType.ReviveToken));
                this.NewWeightsInfo.Add(new RouletteRewardInfo(2, UnityEngine.Random.Range(1, 3), RouletteRewardType.Headstart));
            }
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.CostbeforeRemove >= OnlineSettingsManager.Settings.costInterval[1]
            && SingletonMonoBehaviour<StatisticsManager>.Instance.CostbeforeRemove < OnlineSettingsManager.Settings.costInterval[2])
            {   
               // Quantity of 4 to 6; the assignment to quantity has no other effect since it is
               // not read afterward.
               this.NewWeightsInfo.Add(new RouletteRewardInfo(1,  quantity = UnityEngine.Random.Range(4, 7), RouletteRewardType.ReviveToken));
               this.NewWeightsInfo.Add(new RouletteRewardInfo(2,  quantity = UnityEngine.Random.Range(4, 7), RouletteRewardType.Headstart));
            }
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.CostbeforeRemove >= OnlineSettingsManager.Settings.costInterval[2]
            && SingletonMonoBehaviour<StatisticsManager>.Instance.CostbeforeRemove < OnlineSettingsManager.Settings.costInterval[3])
            {
                // Quantity of 16 to 24 in this tier.
                this.NewWeightsInfo.Add(new RouletteRewardInfo(1, UnityEngine.Random.Range(16, 25), RouletteRewardType.ReviveToken));
                this.NewWeightsInfo.Add(new RouletteRewardInfo(2, UnityEngine.Random.Range(16, 25), RouletteRewardType.Headstart));
            }
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.CostbeforeRemove >= OnlineSettingsManager.Settings.costInterval[3])
            {
                // Quantity of 42 to 58 from the highest threshold up.
                this.NewWeightsInfo.Add(new RouletteRewardInfo(1, UnityEngine.Random.Range(42, 59), RouletteRewardType.ReviveToken));
                this.NewWeightsInfo.Add(new RouletteRewardInfo(2, UnityEngine.Random.Range(42, 59), RouletteRewardType.Headstart));
            }
        }

    }

    /// <summary>
    /// Collects the characters that can still be won on the Roulette
    /// </summary>
    private void CheckCharacters()
    {
        var availableCharacters = SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters;
        // Rebuilt on every spin so it reflects characters unlocked since the last call.
        characters.Clear();
        for (int i = 0; i < availableCharacters.Count; i++)
        {
            var character = availableCharacters[i];
            // Only characters whose Availible flag is false are kept as winnable.
            if (!character.Availible)
            {
                // Skips the character currently being tried in the level, so a trial run cannot
                // win tokens for it.
                if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryingCharacter 
                    && SingletonMonoBehaviour<LevelManager>.Instance.Character.Type == character.CharacterType)
                {
                    continue;
                }
				// Checking if the character exclusive
                if (character.isExclusiveFromFB)
				{
					continue;
				}
                characters.Add(character);
            }
        }
    }

    /// <summary>
    /// Add Reward with a small delay
    /// </summary>
    /// <param name="rewardInfo">Reward info.</param>
    /// <param name="delay">Delay.</param>
    private void AddReward(RouletteRewardInfo rewardInfo, float delay)
    {

        // Every rarity case plays the same sound, so changing one case does not change the others.
        string soundName = null;
        switch (rewardInfo.rarity)
        {
            case 0:
                soundName = "multiplier_coins";
                break;
            case 1:
                soundName = "multiplier_coins";
                break;
            case 2:
                soundName = "multiplier_coins";
                break;
            default:
                soundName = "multiplier_coins";
                break;
        }
        if (soundName != null)
            SingletonMonoBehaviour<SoundManager>.Instance.Play(soundName, false);
                
        // Statistics change only after the delay, so reading them right after OpenReward still
        // shows the old values.
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
        {
            if (rewardInfo.type == RouletteRewardType.Headstart)
            {
                statisticsManager.Headstarts += rewardInfo.quantity;
            }
            else if (rewardInfo.type == RouletteRewardType.ReviveToken)
            {
                statisticsManager.ReviveTokens += rewardInfo.quantity;
            }
            else if (rewardInfo.type == RouletteRewardType.CharacterToken)
            {
                // Character tokens go to the character object itself, not to StatisticsManager.
                rewardInfo.character.AddTokens(rewardInfo.quantity);
            }
                                                      
        }, delay);
    }

    [Obsolete("There are no more coins in the roulette")]
    /// <summary>
    /// Adds the coins to player statistics  with a delay
    /// </summary>
    /// <param name="sum">Sum number</param>
    /// <param name="count">Count of coins in sequence</param>
    /// <param name="delay">Delay between each coin drop.</param>
    private void AddCoins(int sum, int count, float delay)
    {
        // Splits the sum into count equal drops with the remainder on the last; a sum of 10 over 3
        // drops gives 3, 3 and 4.
        int plus = sum / count;
        int remainder = sum - (plus * count);

        string soundName = null;
        switch (count)
        {
            case 1:
                soundName = "coins_result";
                break;
            case 2:
                soundName = "coins_result2";
                break;
            case 3:
                soundName = "coins_result3";
                break;
            default:
                soundName = "coins_result3";
                break;
        }
        if (soundName != null)
            SingletonMonoBehaviour<SoundManager>.Instance.Play(soundName, false);

        for (int i = 0; i < count; i++)
        {
            // Copied into a local so each delayed callback sees its own index rather than the loop
            // variable.
            int indexCopy = i;
            int realSum = plus;
                
            SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
            {
                if (indexCopy == count - 1)
                {
                    realSum += remainder;
                }
                // Drops land at 0, delay, 2 × delay and so on, because each callback is scheduled
                // at delay × i.
                statisticsManager.Coins += realSum;
            }, delay * i);
        }
    }
	
}
