/*
 * Runs the paid, free and candy versions of the roulette reward popup. A spin resets the slots and
 * flags, takes the roulette cost from the coins (or nothing, for the free spin), then tweens the
 * slot strip sideways. When the tween completes, RouletteAnimationEnd shows the reward text,
 * buttons and effects, and RouletteManager.OpenReward runs after a delay. The isSpin and isSpined
 * flags gate SpinRoulette so one spin runs at a time. Rewarded-video callbacks can then add the
 * same token quantity a second time, and spin counts go to analytics when the popup is left.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoulettePanelPopup : PanelPopup
{
	const string SPIN_EVENT_END = "Spin_End";

	const string SPIN_EVENT_SLOT_CHANGE = "Item_Switch";

	const string SPIN_EVENT_FADE_START = "Fade_Start";

	const string SPIN_EVENT_EFFECTS_START = "Effects_Start";

	const string SPIN_EVENT_SWITCH_SOUND = "Switch_Sound";

	const string BUTTON_LABEL_SPIN = "ui.roulette.button_spin";

	const string BUTTON_LABEL_GET = "ui.roulette.button_get";

	const string BUTTON_LABEL_IDLE = "ui.roulette.button_idle";

	const string PREFIX_HEADSTART_KEY = "ui.popup.gotheadstart";

	const string PREFIX_REVIVE_TOKEN_KEY = "ui.popup.gotrevive";

	const string PREFIX_TOKEN_KEY = "ui.popup.gotcharacter";

	const string PREFIX_HEADSTARTS_KEY = "ui.popup.gotheadstarts";

	const string PREFIX_REVIVE_TOKENS_KEY = "ui.popup.gotrevives";

	const string PREFIX_TOKENS_KEY = "ui.popup.gotcharacters";

	const string SPINING_KEY = "ui.screen.roulette.spinning";

	const string CANDY_KEY = "ui.screen.roulette.candyreward";

	const string TO_UNLOCK = "ui.popup.characterunlock";

	const string CHARACTER_UNLOCKED = "ui.popup.characterunlocked";

	const string TOKENS_LEFT = "ui.popup.characterleft";

	/// <summary>
	/// Horizontal spacing used by InitializeSpinAnimation to lay the slots out leftwards, e.g. the
	/// slot at index 3 sits at x = -480.
	/// </summary>
	const float DISTANCE_BETWEEN_ELEMENTS = 160f;

	/// <summary>
	/// Tokens still needed to unlock the rewarded character. TokensLeft sets it from the reward
	/// text, and GiveDoubleReward sets it again after the bonus tokens are added.
	/// </summary>
	public int tokensLeft { get; private set; }

	[SerializeField] Transform rouletteTransform;

	[SerializeField] float startSpinDelay;

	[SerializeField] float getRewardtDelay;

	[SerializeField] float startAddCoinsDelay;

	[SerializeField] TextMeshProUGUI descriptionLabel;

	[SerializeField] TextMeshProUGUI rouletteCostLabel;

	[SerializeField] TextMeshProUGUI rouletteCostLabelCandy;

	[SerializeField] TextMeshProUGUI spinCost;

	[SerializeField] Transform descriptionLabelTransform;

	[SerializeField] GameObject SpinningObject;

	[SerializeField] GameObject RewardObject;

	[SerializeField] GameObject RewardObjectNoSpin;

	[SerializeField] GameObject RewardCandies;

	[SerializeField] Transform RewardTransform;

	[SerializeField] Animator rewardAnimator;

    [SerializeField] ParticleSystem rewardParticle;

    [SerializeField] ParticleSystem explosions;

	[SerializeField] TextMeshProUGUI charAmountTokens;

	[SerializeField] TextMeshProUGUI charAmountTokensNoSpin;

	[SerializeField] TextMeshProUGUI charAmountCandies;

    [SerializeField] TextMeshProUGUI tokensLeftLabel;

    [SerializeField] TextMeshProUGUI toUnlockLabel;

	[SerializeField] GameObject okRewardButton;

	[SerializeField] GameObject spinAgainButton;

	[SerializeField] GameObject watchandSpinButton;

	[SerializeField] Button closeButton;

	/// <summary>
	/// True while the strip is moving. LateUpdate animates the slots only in that state.
	/// </summary>
	bool isSpin;

	/// <summary>
	/// Set once a spin has finished. Together with isSpin it makes SpinRoulette return early until
	/// SetScreenBeforeSpin clears both.
	/// </summary>
	bool isSpined;

	/// <summary>
	/// The slots in strip order. The index fixes each slot's start position.
	/// </summary>
	[SerializeField] List<GUIRouletteSlot> cachedSlots;

	RouletteRewardInfo rewardInfo;

	/// <summary>
	/// Audio keys for RandomExplosion, indexed by randomTrack, which is 0 or 1.
	/// </summary>
	[SerializeField] string[] tracks;

    /// <summary>
    /// Spawned effect objects that Hide and each new spin destroy and then clear.
    /// </summary>
    private List<GameObject> currentEffects = new List<GameObject>();

    #region Cached text

	string prefixHeadstart;

	string prefixReviveToken;

	string prefixToken;

	string prefixHeadstarts;

	string prefixReviveTokens;

	string prefixTokens;

	string spining;

	string candyReward;

	#endregion

	/// <summary>
	/// Spins made since the popup was last enabled. The close and OK buttons report it as "Spins".
	/// </summary>
	int spinCounter;

    #region GameObject

	float randomExplosionTime;

	int randomTrack;

    #endregion

	/// <summary>
	/// Caches the localized reward texts each time the popup is enabled, so later label updates
	/// need no lookups.
	/// </summary>
	void OnEnable()
	{

		prefixHeadstart = LocalisationManager.LocalizedStringOrSource(PREFIX_HEADSTART_KEY);

		prefixReviveToken = LocalisationManager.LocalizedStringOrSource(PREFIX_REVIVE_TOKEN_KEY);

		prefixToken = LocalisationManager.LocalizedStringOrSource(PREFIX_TOKEN_KEY);

		prefixHeadstarts = LocalisationManager.LocalizedStringOrSource(PREFIX_HEADSTARTS_KEY);

		prefixReviveTokens = LocalisationManager.LocalizedStringOrSource(PREFIX_REVIVE_TOKENS_KEY);

		prefixTokens = LocalisationManager.LocalizedStringOrSource(PREFIX_TOKENS_KEY);

		spining = LocalisationManager.LocalizedStringOrSource(SPINING_KEY);

		candyReward = LocalisationManager.LocalizedStringOrSource(CANDY_KEY);

		spinCounter = 0;

		amountLabelTransform = charAmountTokens.rectTransform;
	}

	/// <summary>
	/// Stops the repeating explosions started in RouletteAnimationEnd and marks the popup as no
	/// longer active in the statistics.
	/// </summary>
	void OnDisable()
	{
		CancelInvoke("RandomExplosion");
		StatisticsManager.Instance.IsPopUpActive = 0;

	}
    int seconds;

	GameObject resultpanel;

    /// <summary>
    /// Finds the result panel by its clone name and, if it exists, refreshes its roulette model and
    /// headstart count. Nothing happens when no such object is present.
    /// </summary>
    void StartModel()
    {
        
        resultpanel = GameObject.Find("ResultPanel(Clone)");
        if (resultpanel != null)
        {
            resultpanel.GetComponent<ResultPanel>().SetRouletteModel();
            resultpanel.GetComponent<ResultPanel>().UpdateHeadstartLabel(StatisticsManager.Instance.Headstarts);
        }

    }

	/// <summary>
	/// Picks a new explosion interval and track every frame, so InvokeRepeating uses whatever
	/// values were picked last before it is called. The int overload of Random.Range excludes the
	/// maximum, so randomTrack is 0 or 1.
	/// </summary>
	protected void LateUpdate()
	{
		if (isSpin)
		{
			foreach (GUIRouletteSlot cachedSlot in cachedSlots)
			{
				cachedSlot.AnimateSlot();
			}
		}

		randomExplosionTime = Random.Range(0.75f, 1.25f);
		randomTrack = Random.Range(0, 2);
	}

	/// <summary>
	/// Set only while ShowFree runs, so that a call into this Show override returns without
	/// charging for a spin.
	/// </summary>
	bool free = false;

	protected override void Show()
	{
		if (free)
		{
			return;
		}

		InitializeSpinAnimation();

		ReSpin(startSpinDelay);

		rouletteCostLabel.text = StatisticsManager.Instance.RouletteCost.ToString();

		spinCost.text = StatisticsManager.Instance.RouletteCost.ToString();

        StartModel();

		base.Show();
    }

	/// <summary>
	/// Shows the popup with a spin that costs no coins. The game state becomes Roulette before the
	/// spin is scheduled.
	/// </summary>
	public void ShowFree()
	{
		free = true;
		GameManager.Instance.CurrentGameState = GameState.Roulette;
		InitializeSpinAnimation();

		ReSpinFree(startSpinDelay);

		base.Show();
		free = false;
    }

	public int costBeforeRemove = 0;

	/// <summary>
	/// Shows the popup and clears the manager's candy flag. The candy layout itself is set up by
	/// CandiesPopup.
	/// </summary>
	public void ShowCandies()
	{
		base.Show();
		RouletteManager.Instance.givingCandies = false;
	}

	protected override void Hide()
    {
        StartModel();
        for (int i = 0; i < currentEffects.Count; i++)
			Destroy(currentEffects[i]);

		currentEffects.Clear();

		base.Hide();
	}

	/// <summary>
	/// Places slot i at x = -160 * i, a row that runs leftwards from the origin.
	/// </summary>
	void InitializeSpinAnimation()
	{
		for (int i = 0; i < cachedSlots.Count; i++)
		{
			cachedSlots[i].CachedParentTransform.localPosition = new Vector2(i * -DISTANCE_BETWEEN_ELEMENTS, 0.0f);
		}
	}

	/// <summary>
	/// A new reward is drawn when none exists or when forceNewReward is true. The reward animator
	/// stays off until RouletteAnimationEnd turns it on. If GenerateReward returns null, the slots
	/// are left unchanged.
	/// </summary>
	void InitializeSlots(bool forceNewReward = false)
	{
		if (rewardInfo == null || forceNewReward)
		{
			rewardInfo = RouletteManager.Instance.GenerateReward();
			rewardAnimator.enabled = false;
		}

		if (rewardInfo != null)
		{
			for (int i = 0; i < cachedSlots.Count; i++)
			{
				cachedSlots[i].InitSlot(rewardInfo);
			}
		}
    }

	RectTransform amountLabelTransform;

	void SetScreenBeforeSpin()

	{
		isSpin = false;
		isSpined = false;
	}

	void SetScreenUntillSpin()
	{
		isSpin = true;
	}

	/// <summary>
	/// Leaves the flags alone if a finished spin is already recorded. The delayed SpinRoulette call
	/// then does work only if ReSpin has cleared the flags in the meantime.
	/// </summary>
	void SetScreenAfterSpin()
	{
		if (!isSpin && isSpined)
		{
			return;
		}

		isSpin = false;
		isSpined = true;

		Scheduler.Instance.CallMethodWithDelay(
			this, delegate
			{
				SpinRoulette();
			}, getRewardtDelay);
	} 

	void InitRoulettePosition()
	{
		rouletteTransform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Logs the spin count and opens the new-character popup for the character that was won. It is
	/// shown when the reward has completed the unlock.
	/// </summary>
	public void OkButtonNoSpin_OnClick()
	{
		rewardParticle.Stop();
		CancelInvoke("RandomExplosion");

		var spinsDictionary = new Dictionary<string, object> { { "Spins", spinCounter } };
		AnalyticsManager.Instance.LogFlowEvent("UI_Screen_SpinRoulette", spinsDictionary);

        UIManager.Instance.OpenModal<NewCharacterPopUp>().NewCharacterInfo(rewardInfo.character.CharacterType);
    }

	/// <summary>
	/// Stops the effects, logs the spin count, hides the popup and returns the game state to
	/// Result. A failed AdColony video also ends up here.
	/// </summary>
	public void CloseButton_OnClick()
	{
		rewardParticle.Stop();
        CancelInvoke("RandomExplosion");
        var spinsDictionary = new Dictionary<string, object> { { "Spins", spinCounter } };
		AnalyticsManager.Instance.LogFlowEvent("UI_Screen_SpinRoulette", spinsDictionary);

        Hide();
		GameManager.Instance.CurrentGameState = GameState.Result;
    }

	public void ReSpinButton_OnClick()
	{
		rewardParticle.Stop();
		CancelInvoke("RandomExplosion");
		ReSpin();
	}

	/// <summary>
	/// Switches the popup to the candy reward. It shows "X" followed by the candy amount from
	/// TokenToCandy, reskins every slot as a win, and hides the spinning and token reward panels.
	/// </summary>
	void CandiesPopup()
	{
		tokensLeftLabel.text = string.Empty;

		charAmountCandies.text = string.Empty;

		rouletteCostLabelCandy.text = StatisticsManager.Instance.RouletteCost.ToString();

		spinCost.text = StatisticsManager.Instance.RouletteCost.ToString();

		for (int j = 0; j < cachedSlots.Count; j++)
		{
			cachedSlots[j].ChangeWinSkinSlot();
		}

		charAmountCandies.text = string.Concat("X", RouletteManager.Instance.TokenToCandy());
        descriptionLabel.text = candyReward;
		RewardCandies.SetActive(true);

		SpinningObject.SetActive(false);

		RewardObject.SetActive(false);

		RewardObjectNoSpin.SetActive(false);
	}

	/// <summary>
	/// Charges for a spin and starts it if the coins cover the cost. For example, with 500 coins
	/// and a cost of 100, CostbeforeRemove becomes 500 and Coins becomes 400. Otherwise it plays
	/// the no-money sound, closes DistancePanel and sends the game to the Shop state.
	/// </summary>
	void ReSpin(float delay = 0f)
	{
		tokensLeftLabel.text = string.Empty;
		toUnlockLabel.text = string.Empty;
		rouletteCostLabel.text = StatisticsManager.Instance.RouletteCost.ToString();
		spinCost.text = StatisticsManager.Instance.RouletteCost.ToString();
		StartModel();

		if (StatisticsManager.Instance.Coins >= StatisticsManager.Instance.RouletteCost)
		{
            spinCounter++;
			StatisticsManager.Instance.CostbeforeRemove = StatisticsManager.Instance.Coins;
			StatisticsManager.Instance.Coins -= StatisticsManager.Instance.RouletteCost;
			RewardTransform.DOComplete();
			RewardTransform.localRotation = Quaternion.identity;
			RewardTransform.localScale = Vector3.one;
			// Parks the reward far left. SpinRoulette later moves the strip by the absolute value
			// of this x, 2240.
			RewardTransform.localPosition = new Vector3(-2240f, 0, 0);
			InitializeSlots(true);
			descriptionLabel.text = spining;
			SpinningObject.SetActive(true);
			RewardCandies.SetActive(false);
			RewardObject.SetActive(false);
			RewardObjectNoSpin.SetActive(false);
			for (int i = 0; i < currentEffects.Count; i++)
				Destroy(currentEffects[i]);

			currentEffects.Clear();
			SetScreenBeforeSpin();
			InitRoulettePosition();
			// Input stays off until the delayed OpenReward callback in RouletteAnimationEnd turns
			// it back on.
			UIManager.Instance.SetInput(false);
			if (delay > 0)
			{
				Scheduler.Instance.CallMethodWithDelay(this, SpinRoulette, delay);
			}
			else
			{
				SpinRoulette();
			}
		}
		else
		{
			SoundManager.Instance.Play("no_money");
			UIManager.Instance.CloseModal<DistancePanel>();
			GameManager.Instance.CurrentGameState = GameState.Shop;
		}

		rouletteCostLabel.text = StatisticsManager.Instance.RouletteCost.ToString();

		spinCost.text = StatisticsManager.Instance.RouletteCost.ToString();
		StartModel();
	}



	/// <summary>
	/// Same reset and spin sequence as ReSpin, but it skips the coin check and the cost deduction.
	/// </summary>
	void ReSpinFree(float delay = 0f)
	{
        tokensLeftLabel.text = string.Empty;
		toUnlockLabel.text = string.Empty;
        spinCounter++;
		RewardTransform.DOComplete();
		RewardTransform.localRotation = Quaternion.identity;
		RewardTransform.localScale = Vector3.one;
		RewardTransform.localPosition = new Vector3(-2240f, 0, 0);
        InitializeSlots(true);
		descriptionLabel.text = spining;
		SpinningObject.SetActive(true);
        RewardCandies.SetActive(false);
        RewardObject.SetActive(false);
		RewardObjectNoSpin.SetActive(false);
		for (int i = 0; i < currentEffects.Count; i++)
			Destroy(currentEffects[i]);

		currentEffects.Clear();
		SetScreenBeforeSpin();
		InitRoulettePosition();
		UIManager.Instance.SetInput(false);
		if (delay > 0)
		{
			Scheduler.Instance.CallMethodWithDelay(this, SpinRoulette, delay);
		}
		else
		{
			SpinRoulette();
		}
    }

	#region Video Logic

	/// <summary>
	/// Removes both ad handlers before adding them again, so repeated clicks leave each one
	/// attached once. If there is no network, or no video from either provider, it removes them
	/// again and shows a generic popup. MediationWrapper is tried before IronSource.
	/// </summary>
	public void VideoWatchOnClick()
	{
		AdColony.Ads.OnRewardGranted -= OnVideoEndedEventHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnIronSourceHandler;
		AdColony.Ads.OnRewardGranted += OnVideoEndedEventHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += OnIronSourceHandler;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			AdColony.Ads.OnRewardGranted -= OnVideoEndedEventHandler;
			IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnIronSourceHandler;
			UIManager.Instance.OpenModal<GenericPanelPopup>().
								  SetGenericPopup(
				"ui.popup.nointernet.header",
				"ui.popup.nointernet.body",
				"ui.popup.nointernet.button");
		}
        else
        {
			if (MediationWrapper.IsVideoAvailable())
			{
				MediationWrapper.ShowVideo();
			}
			else if (IronSource.Agent.isRewardedVideoAvailable())
			{
				IronSource.Agent.showRewardedVideo();
			}
			else
			{
				AdColony.Ads.OnRewardGranted -= OnVideoEndedEventHandler;
				IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnIronSourceHandler;
				UIManager.Instance.OpenModal<GenericPanelPopup>().
									  SetGenericPopup(
					"ui.popup.noads.header",
					"ui.popup.noads.body",
					"ui.popup.noads.button");
			}
        }
    }

	/// <summary>
	/// An AdColony grant with success gives the bonus. Otherwise the popup closes as if the close
	/// button was pressed. Either way both handlers are detached, so one video grants at most one
	/// bonus.
	/// </summary>
	void OnVideoEndedEventHandler(string zoneId, bool success, string name, int amount)
	{
		if (success == true)
		{
		   
		   OnVideoEnded();

		}
		else
		{
			CloseButton_OnClick();

		}

		AdColony.Ads.OnRewardGranted -= OnVideoEndedEventHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnIronSourceHandler;
	}

	/// <summary>
	/// Detaches both handlers first, then grants the bonus, so a second callback for the same video
	/// gives nothing.
	/// </summary>
	void OnIronSourceHandler(IronSourcePlacement ssp)
	{
		AdColony.Ads.OnRewardGranted -= OnVideoEndedEventHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnIronSourceHandler;

		OnVideoEnded();

	}

	void OnVideoEnded()
	{
		GiveDoubleReward();
		MediationWrapper.RemoveOnVideoEndedEventHandler(null);
	}

	/// <summary>
	/// Adds the reward quantity to the character again and shows twice the quantity, e.g. 3 shows
	/// "x6". It recomputes tokensLeft from the character cost minus the tokens now held. Resetting
	/// the timer starts the cooldown that RouletteAnimationEnd checks before offering the video
	/// again.
	/// </summary>
	void GiveDoubleReward()
	{
		okRewardButton.SetActive(true);
		spinAgainButton.SetActive(true);
		watchandSpinButton.SetActive(false);
		closeButton.gameObject.SetActive(false);
		rewardInfo.character.AddTokens(rewardInfo.quantity);
        charAmountTokens.text = "x" + rewardInfo.quantity * 2;
        ShopItemCharacter character = ShopManager.Instance.GetCharacter(rewardInfo.character.CharacterType);
		tokensLeft = OnlineSettingsManager.Settings.
									   GetCharacterCost(rewardInfo.character.CharacterType)
					 - character.CharacterTokens;
		if (tokensLeft <= 0)
		{
			tokensLeftLabel.text = string.Format(
									   LocalisationManager.Instance.
														   GetTextByKey(CHARACTER_UNLOCKED)) + " "
								   + rewardInfo.character.LocalizedName;
		}
		else
		{
			tokensLeftLabel.text = string.Format(
									   LocalisationManager.Instance.GetTextByKey(TOKENS_LEFT),
									   tokensLeft) + " " + rewardInfo.character.LocalizedName;
		}
		StatisticsManager.Instance.ResetDoubletokensTimer();
    }

	/// <summary>
	/// Reduces to quantity &lt;= tokens, meaning the doubled amount would not overshoot the unlock.
	/// For example, quantity 3 with 5 tokens left gives 6 &lt;= 8, so the video is offered. With 2
	/// tokens left it gives 6 &lt;= 5, so it is not.
	/// </summary>
	bool CheckIfDoubleTokens(int tokens)
	{
		var rewardTokens = rewardInfo.quantity;
		return rewardTokens * 2 <= tokens + rewardTokens;

	}

	/// <summary>
	/// SetRewardText has to run before the tokensLeft checks below, because it recomputes
	/// tokensLeft through TokensLeft for this reward.
	/// </summary>
	void RouletteAnimationEnd()
	{
		descriptionLabelTransform.DOPunchScale(new Vector3(1.3f, 1.3f, 1.3f), fadeDuration, 10, 1);
		StartModel();
		if (rewardInfo != null)
			SetRewardText();

		SpinningObject.SetActive(false);
		if (rewardInfo.type == RouletteRewardType.CharacterToken)
		{
			// The reward completes the unlock, so only the no-spin panel is shown, and its OK
			// button leads to the new-character popup.
			if (tokensLeft <= 0)
			{
				RewardObjectNoSpin.SetActive(true);
			}
			else
			{
				RewardObject.SetActive(true);
				// The watch-video option replaces the OK and spin-again buttons only while
				// doubling fits the remaining tokens and no cooldown is running.
				if (CheckIfDoubleTokens(tokensLeft)
					&& !StatisticsManager.Instance.IsDoubleTokensCoolDownActive)
				{
					okRewardButton.SetActive(false);
					spinAgainButton.SetActive(false);
					watchandSpinButton.SetActive(true);
                    closeButton.gameObject.SetActive(true);
				}
				else
				{
					okRewardButton.SetActive(true);
					spinAgainButton.SetActive(true);
					watchandSpinButton.SetActive(false);
					closeButton.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			okRewardButton.SetActive(true);
			spinAgainButton.SetActive(true);
			watchandSpinButton.SetActive(false);
            RewardObject.SetActive(true);
			closeButton.gameObject.SetActive(false);
		}
		
		rewardAnimator.enabled = true;
		RewardTransform.DOComplete();
		RewardTransform.DOScale(1.2f, 0.6f).SetEase(Ease.InOutSine);
		amountLabelTransform.localPosition = new Vector3(100, 50, 0);
        rewardParticle.Play();
        // The repeat rate is the interval LateUpdate last picked, between 0.75 and 1.25 seconds.
        // It fixes the interval until CancelInvoke.
        InvokeRepeating("RandomExplosion", 0, randomExplosionTime);
        if (RouletteManager.Instance.CurrentRewardInfo.character != null)
        {
			
			if (RouletteManager.Instance.CurrentRewardInfo.character.NeedsSpecialRotation())
			{
				RewardTransform.DORotate(new Vector3(0, -30, 35), 0.6f);
				RewardTransform.DOLocalMove(new Vector3(-2450 + 125, 60, 0), 0.5f);
			}
			else
			{
				RewardTransform.DORotate(new Vector3(5, 35, 10), 0.6f);
				RewardTransform.DOLocalMove(new Vector3(-2450 + 125, 60, 0), 0.5f);
			}

        }
        else
        {
			RewardTransform.DORotate(Vector3.zero, movementDuration);
        }

        RewardTransform.DORotate(new Vector3(5, 35, 10), 0.6f);
        RewardTransform.DOLocalMove(new Vector3(-2450 + 125, 60, 0), 0.5f);

        // Grants the reward and restores input only after startAddCoinsDelay, so the reward
        // animation plays before the player can act.
        Scheduler.Instance.CallMethodWithDelay(
			this, delegate
			{
				RouletteManager.Instance.OpenReward();
				UIManager.Instance.SetInput(true);
			}, startAddCoinsDelay);

		for (int i = 0; i < cachedSlots.Count; i++)
		{
			cachedSlots[i].ShowSlot();
		}
	}

	/// <summary>
	/// Returns at once if a spin is running or already finished. The overshoot passed to InOutBack
	/// is an int draw of 1 or 2. The strip moves to x = |RewardTransform x|, e.g. 2240 over 3.4
	/// seconds. On completion the flags update before the reward screen is built.
	/// </summary>
	void SpinRoulette()
    {
        if (isSpin || isSpined)
		{
			return;
		}

		float delay = Random.Range(1, 3);
		rouletteTransform.DOLocalMoveX(
			Mathf.Abs(RewardTransform.localPosition.x), 3.4f).SetEase(
			Ease.InOutBack, delay).OnComplete(
			delegate
				{
					  
				   SetScreenAfterSpin();
					RouletteAnimationEnd();
				});
		SetScreenUntillSpin();
	}

	/// <summary>
	/// Headstart and revive rewards choose the singular key when quantity is 1 and the plural key
	/// otherwise, e.g. 2 formats the plural text with 2. A character-token reward also copies the
	/// amount to the no-spin label and computes the tokens left.
	/// </summary>
	void SetRewardText()
	{
		switch (rewardInfo.type)
		{
			case RouletteRewardType.Headstart:
				descriptionLabel.text = rewardInfo.quantity == 1
											? string.Format(prefixHeadstart, rewardInfo.quantity)
											: string
												.Format(prefixHeadstarts, rewardInfo.quantity);
				charAmountTokens.text = "x" + rewardInfo.quantity;
				break;
			case RouletteRewardType.ReviveToken:
				descriptionLabel.text = rewardInfo.quantity == 1
											? string.Format(
												prefixReviveToken,
												rewardInfo.quantity)
											: string.Format(
												prefixReviveTokens,
												rewardInfo.quantity);
				charAmountTokens.text = "x" + rewardInfo.quantity;
				break;
			case RouletteRewardType.CharacterToken:
				CharacterType curCharacterType = RouletteManager.Instance.CurrentRewardInfo.
													 character.CharacterType;
				string characterName = RouletteManager.Instance.CurrentRewardInfo.character.
													 LocalizedName;
				descriptionLabel.text = rewardInfo.quantity == 1
											? string.Format(prefixTokens)
											: string.Format(prefixTokens);
				charAmountTokens.text = "x" + rewardInfo.quantity;
				charAmountTokensNoSpin.text = charAmountTokens.text;
                TokensLeft(curCharacterType, characterName);
				break;
		}
    }

    /// <summary>
    /// The int overloads give x from -3 to 2 and y from 95 to 104. Each explosion object is
    /// destroyed one second later by the scheduler. It is not added to currentEffects.
    /// </summary>
    void RandomExplosion()
    {

        float randomX = Random.Range(-3, 3);

        float randomY = Random.Range(95, 105);

        Vector3 randomPos = new Vector3(randomX, randomY, 0f);

        ParticleSystem newExplosion = Instantiate(explosions, randomPos, Quaternion.identity);

        newExplosion.Play();

        AudioManager.PlayAudioWithKey(tracks[randomTrack]);

        Scheduler.Instance.CallMethodWithDelay(this, () =>
                                               {
            Destroy(newExplosion.gameObject);
        }, 1f);
    }

    /// <summary>
    /// Counts the reward's tokens as already held. For example, with a cost of 50, 45 tokens held
    /// and a quantity of 5, tokensLeft is 0 and the label shows the unlocked text with the
    /// character name. Any positive result is formatted into the tokens-left text instead.
    /// </summary>
    void TokensLeft(CharacterType type, string name)
    {
        if (rewardInfo.type == RouletteRewardType.CharacterToken)
        {
            var tokensAfterReward = RouletteManager.Instance.CurrentRewardInfo.character.CharacterTokens
                       + rewardInfo.quantity;

            tokensLeft = OnlineSettingsManager.Settings
                                              .GetCharacterCost(type) - tokensAfterReward;
            if (tokensLeft <= 0)
			{
				tokensLeftLabel.text = string.Format(
										   LocalisationManager.Instance
															   .GetTextByKey(
					CHARACTER_UNLOCKED)) + " " + name;
			}
			else
			{
				tokensLeftLabel.text = string.Format(
										   LocalisationManager.Instance.GetTextByKey(TOKENS_LEFT),
										   tokensLeft) + " " + name;
			}
        }
        else
        {
			tokensLeftLabel.text = string.Empty;
			toUnlockLabel.text = string.Empty;     
        }
    }

	#endregion
}
