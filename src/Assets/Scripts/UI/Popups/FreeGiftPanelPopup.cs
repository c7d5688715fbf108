/*
 * Offers a free gift of character tokens for a randomly picked locked, unbought character, with an
 * optional rewarded video that doubles it. Show clears the preview cell, sets the title, picks the
 * character and places an instantiated preview. The video path subscribes to two reward events,
 * the Ads callback and the IronSource rewarded event, and removes both after any outcome so one
 * click pays at most once. A successful reward adds a second preview with the same token amount.
 * Closing opens the new-character popup when the tokens now cover the cost, otherwise it returns
 * to Result. OnDisable resets the popup flag and fires OnPopupHide once.
 */
using System;
using System.Collections.Generic;
using AdColony;
using TMPro;
using UnityEngine;

public class FreeGiftPanelPopup : PanelPopup
{
	/// <summary>
	/// Uniform scale applied to the preview character in SetFreeGiftPopUp.
	/// </summary>
	[SerializeField]
	private float nonSelectedCharacterScale;

	[SerializeField]
	private Transform parentCell;

	[SerializeField]
	private GameObject videoButtonObject;

	[SerializeField]
	private GameObject acceptObjects;

	[SerializeField]
	private GameObject noVideoButtonObject;

	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private TextMeshProUGUI amountLeft;

	/// <summary>
	/// Current preview instance. AddTokens is called on this copy, never on the list entry, and
	/// DoubleReward replaces it with a second copy.
	/// </summary>
	private ShopItemCharacter shopItemCharacter;

	/// <summary>
	/// The ShopManager entry that acts as the template for both preview copies.
	/// </summary>
	private ShopItemCharacter originalShopItemCharacter;

	private const string TOKENS_LEFT = "ui.popup.characterleft";

	/// <summary>
	/// One-shot callback, cleared after it runs on disable, so it must be set again for each
	/// showing.
	/// </summary>
	public Action OnPopupHide;

	/// <summary>
	/// The button layout depends on video availability. GetRandomCharacterReward can later replace
	/// it with the no-video button when the gift alone completes the character.
	/// </summary>
	private void OnEnable()
	{
		if (!MediationWrapper.IsVideoAvailable())
		{
			videoButtonObject.SetActive(false);
			acceptObjects.SetActive(true);
			noVideoButtonObject.SetActive(false);
		}
		else
		{
			videoButtonObject.SetActive(true);
			acceptObjects.SetActive(false);
			noVideoButtonObject.SetActive(false);
		}
	}

	private void OnDisable()
	{
		SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive = 0;
		if (OnPopupHide != null)
		{
			OnPopupHide();
			OnPopupHide = null;
		}
	}

	protected override void Show()
	{
		base.Show();
		// The count is read first and child 0 is always destroyed, because DestroyImmediate
		// removes a child at once and shifts the indices. With 3 children, index 0 is destroyed
		// three times.
		int childCount = parentCell.childCount;
		for (int i = 0; i < childCount; i++)
		{
			UnityEngine.Object.DestroyImmediate(parentCell.GetChild(0).gameObject);
		}
		titleText.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.popup.gotcharacter"), OnlineSettingsManager.Settings.FreeGiftReward);
		GetRandomCharacterReward();
		SetFreeGiftPopUp();
	}

	public void VideoButton_OnClick()
	{
		// Removing before adding keeps repeated taps from stacking duplicate handlers, since
		// removing an absent delegate does nothing.
		Ads.OnRewardGranted -= OnVideoEndedHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
		Ads.OnRewardGranted += OnVideoEndedHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSourceHandler;
		// The checks run in order: offline shows a no-internet popup, then the mediation video,
		// then IronSource, and with no video at all the popup goes straight to Result. Each path
		// that shows no video unsubscribes at once.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button");
			Ads.OnRewardGranted -= OnVideoEndedHandler;
			IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
		}
		else if (MediationWrapper.IsVideoAvailable())
		{
			MediationWrapper.ShowVideo();
		}
		else if (IronSource.Agent.isRewardedVideoAvailable())
		{
			IronSource.Agent.showRewardedVideo();
		}
		else
		{
			GoToResult();
			Ads.OnRewardGranted -= OnVideoEndedHandler;
			IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
		}
	}

	/// <summary>
	/// Only success is used. A failed or skipped video goes to Result without doubling.
	/// </summary>
	private void OnVideoEndedHandler(string zoneId, bool success, string name, int amount)
	{
		if (success)
		{
			DoubleReward();
		}
		else
		{
			GoToResult();
		}
		Ads.OnRewardGranted -= OnVideoEndedHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
	}

	/// <summary>
	/// The IronSource reward always doubles. It unsubscribes both handlers first so the other event
	/// cannot grant a second time.
	/// </summary>
	private void IronSourceHandler(IronSourcePlacement ssp)
	{
		Ads.OnRewardGranted -= OnVideoEndedHandler;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
		DoubleReward();
	}

	public void CloseButton_OnClick()
	{
		// A cost minus tokens of zero means the gift completed the character. For example, cost 10
		// with 10 tokens opens NewCharacterPopUp.
		if (OnlineSettingsManager.Settings.GetCharacterCost(shopItemCharacter.ID) - shopItemCharacter.CharacterTokens == 0)
		{
			SingletonMonoBehaviour<UIManager>.Instance.OpenModal<NewCharacterPopUp>().NewCharacterInfo(shopItemCharacter.CharacterType, null);
		}
		else
		{
			GoToResult();
		}
	}

	/// <summary>
	/// The first preview moves to (-0.8, -0.2). SetFreeGiftPopUp resets the new copy to the origin,
	/// so its (0.8, 0.2) offset has to be set afterwards. The title shows twice the reward, so a
	/// reward of 5 reads 10.
	/// </summary>
	private void DoubleReward()
	{
		shopItemCharacter.transform.localPosition = new Vector3(-0.8f, -0.2f, 0f);
		shopItemCharacter = UnityEngine.Object.Instantiate(originalShopItemCharacter);
		shopItemCharacter.AddTokens(OnlineSettingsManager.Settings.FreeGiftReward);
		SetFreeGiftPopUp();
		shopItemCharacter.transform.localPosition = new Vector3(0.8f, 0.2f, 0f);
		videoButtonObject.SetActive(false);
		acceptObjects.SetActive(true);
		titleText.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.popup.gotcharacters"), OnlineSettingsManager.Settings.FreeGiftReward * 2);
	}

	private void SetFreeGiftPopUp()
	{
		Transform characterTransform = shopItemCharacter.transform;
		characterTransform.parent = parentCell;
		characterTransform.localScale = new Vector3(nonSelectedCharacterScale, nonSelectedCharacterScale, nonSelectedCharacterScale);
		characterTransform.localPosition = new Vector3(0f, 0f, 0f);
		// Characters flagged by NeedsSpecialRotation get a separate angle so they face the camera
		// differently in the cell.
		characterTransform.localEulerAngles = (shopItemCharacter.NeedsSpecialRotation() ? new Vector3(0f, -30f, 35f) : new Vector3(5f, 35f, 10f));
		ParticleSystem[] componentsInChildren = shopItemCharacter.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			particleSystem.gameObject.SetActive(false);
		}
		SkinComponent skinComponent = shopItemCharacter.SkinComponent;
		// The Unity object bool check skips characters without a SkinComponent.
		if (skinComponent)
		{
			skinComponent.SwitchEffectsGUI(true);
			skinComponent.SkullSwitchEffectsGUI(true);
			skinComponent.PopCornSwitchEffectGUI(true);
		}
	}

	private void GetRandomCharacterReward()
	{
		originalShopItemCharacter = GetRandomCharacterLocked();
		shopItemCharacter = UnityEngine.Object.Instantiate(originalShopItemCharacter);
		shopItemCharacter.AddTokens(OnlineSettingsManager.Settings.FreeGiftReward);
		// When the gift alone finishes the character, the double offer is replaced by the no-video
		// button, and only if the video button was showing.
		if (OnlineSettingsManager.Settings.GetCharacterCost(shopItemCharacter.ID) - shopItemCharacter.CharacterTokens == 0 && videoButtonObject.activeSelf)
		{
			noVideoButtonObject.SetActive(true);
			videoButtonObject.SetActive(false);
			acceptObjects.SetActive(false);
		}
		// The "tokens left" text is filled only when no video is available, e.g. cost 10 and 6
		// tokens gives 4 plus the name.
		if (!MediationWrapper.IsVideoAvailable())
		{
			int tokensLeft = OnlineSettingsManager.Settings.GetCharacterCost(shopItemCharacter.ID) - shopItemCharacter.CharacterTokens;
			amountLeft.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(TOKENS_LEFT), tokensLeft) + " " + shopItemCharacter.LocalizedName;
		}
	}

	/// <summary>
	/// Locked means an unbought character whose Availible is false. The integer Random.Range
	/// excludes its upper bound, so any index from 0 to Count-1 can be picked. With no locked
	/// characters the lookup throws ArgumentOutOfRangeException.
	/// </summary>
	private ShopItemCharacter GetRandomCharacterLocked()
	{
		List<ShopItemCharacter> noBoughtCharacters = SingletonMonoBehaviour<ShopManager>.Instance.NoBoughtCharacters;
		List<ShopItemCharacter> lockedCharacters = new List<ShopItemCharacter>();
		for (int i = 0; i < noBoughtCharacters.Count; i++)
		{
			ShopItemCharacter character = noBoughtCharacters[i];
			if (!character.Availible)
			{
				lockedCharacters.Add(character);
			}
		}
		return lockedCharacters[UnityEngine.Random.Range(0, lockedCharacters.Count)];
	}

	private void GoToResult()
	{
		// The state is set before Hide.
		SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
		Hide();
	}
}
