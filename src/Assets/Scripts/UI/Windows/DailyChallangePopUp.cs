/*
 * Popup for the daily challenge, also reused as a generic message box and a wait screen.
 * InitDailyMission reads the saved mission from DailyChallengeManager and builds either a
 * character preview or a row of pickup icons, enabled for collected items and disabled for the
 * rest. It also wires the main button to claim the reward through the roulette when the daily is
 * done, or just to close. Each frame the countdown label is refreshed, and HidePopup destroys the
 * spawned preview and icons before hiding.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class DailyChallangePopUp : PanelPopup
{
	[SerializeField]
	protected Button mainButton;

	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private TextMeshProUGUI descText;

	[SerializeField]
	private TextMeshProUGUI buttonText;

	[SerializeField]
	private GameObject interactableElements;

	[SerializeField]
	private GameObject waitElements;

	[SerializeField]
	private GameObject prefabPickupElement;

	[SerializeField]
	private Transform content;

	[SerializeField]
	private TextMeshProUGUI timerLabel;

	[SerializeField]
	private Transform characterTransform;

	[SerializeField]
	private GameObject completed;

    /// <summary>
    /// Set by SetGenericPopup and run by MainButton_OnClick after the popup hides.
    /// </summary>
    private Action mainCallback;

	private List<GameObject> InstantiatedPickups;

	public List<Sprite> spritesEnabled;

	public List<Sprite> spritesDisabled;

	public List<Condition.PropertyType> propertyTypes;

	private List<GameObject> pickupImages;

	private Dictionary<Condition.PropertyType, Sprite> enabledDictionary;

	private Dictionary<Condition.PropertyType, Sprite> disabledDictionary;

	private Mission dailyMission;

	private int characterID;

	private int amount;

	private Condition.PropertyType pickuptype;

	private ShopItemCharacter shopItem;

	private ShopItemCharacter clone;

	public override void Initialize(Transform active, Transform inactive)
	{
		base.Initialize(active, inactive);
		mainButton.onClick.AddListener(MainButton_OnClick);
	}

	/// <summary>
	/// Defers the build by 0.1s through the Scheduler instead of running it in this call.
	/// </summary>
	public void Initialize()
	{
		SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
		{
			InitDailyMission();
		}, 0.1f);
	}

	/// <summary>
	/// The three lists are paired by index and walked for spritesEnabled.Count entries, so
	/// propertyTypes and spritesDisabled must be at least that long. A repeated property type makes
	/// Dictionary.Add throw.
	/// </summary>
	private void BuildDictionaries()
	{
		enabledDictionary = new Dictionary<Condition.PropertyType, Sprite>();
		disabledDictionary = new Dictionary<Condition.PropertyType, Sprite>();
		pickupImages = new List<GameObject>();
		for (int i = 0; i < spritesEnabled.Count; i++)
		{
			enabledDictionary.Add(propertyTypes[i], spritesEnabled[i]);
			disabledDictionary.Add(propertyTypes[i], spritesDisabled[i]);
		}
	}

	public void InitDailyMission()
	{
		if (enabledDictionary == null)
		{
			BuildDictionaries();
		}
		if (SingletonMonoBehaviour<DailyChallengeManager>.Instance.SavedMission.IsActive)
		{
			content.gameObject.SetActive(true);
			descText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.popup.activedaily");
			foreach (Condition objective in SingletonMonoBehaviour<DailyChallengeManager>.Instance.SavedMission.Objectives)
			{
				switch (objective.Property)
				{
				// A character objective spawns a copy of the shop character under
				// characterTransform for the preview.
				case Condition.PropertyType.SpecificCharacter:
					characterID = (int)objective.Value;
					shopItem = SingletonMonoBehaviour<ShopManager>.Instance.GetCharacter((CharacterType)characterID);
					clone = UnityEngine.Object.Instantiate(shopItem, characterTransform);
					SetCharPosition();
					break;
				default:
					amount = (int)objective.Value;
					pickuptype = objective.Property;
					// Progress is capped at the goal: with a goal of 5, a value of 7 gives 5
					// enabled icons and none disabled, while 2 gives 2 enabled and 3 disabled.
					int collected = (int)objective.GetCurrentValue(false);
					collected = ((collected <= amount) ? collected : amount);
					for (int i = 0; i < collected; i++)
					{
						GameObject pickupImage = UnityEngine.Object.Instantiate(prefabPickupElement);
						pickupImage.transform.SetParent(content);
						// Once the daily is completed, the enabled icons are moved to the front of
						// the row.
						if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyCompleted)
						{
							pickupImage.transform.SetAsFirstSibling();
						}
						pickupImage.transform.localPosition = Vector3.zero;
						pickupImage.transform.localScale = Vector3.one;
						pickupImage.GetComponent<Image>().sprite = enabledDictionary[pickuptype];
						pickupImages.Add(pickupImage);
					}
					for (int j = collected; j < amount; j++)
					{
						GameObject pickupImage = UnityEngine.Object.Instantiate(prefabPickupElement);
						pickupImage.transform.SetParent(content);
						pickupImage.transform.localPosition = Vector3.zero;
						pickupImage.transform.localScale = Vector3.one;
						pickupImage.GetComponent<Image>().sprite = disabledDictionary[pickuptype];
						pickupImages.Add(pickupImage);
					}
					break;
				}
				// Clearing the listeners first leaves exactly one handler on the button: the
				// roulette claim when completed, otherwise the plain close.
				if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyCompleted)
				{
					completed.SetActive(true);
					mainButton.onClick.RemoveAllListeners();
					mainButton.onClick.AddListener(RouletteAndClose);
				}
				else
				{
					completed.SetActive(false);
					mainButton.onClick.RemoveAllListeners();
					mainButton.onClick.AddListener(MainButton_OnClick);
				}
			}
		}
		else
		{
			descText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.popup.later");
			content.gameObject.SetActive(false);
			mainButton.onClick.RemoveAllListeners();
			mainButton.onClick.AddListener(MainButton_OnClick);
		}
	}

	public void SetGenericPopup(string titleKey, string titleDesc, string titleButton = "ui.screen.roulette.accept", Action buttonCallback = null)
	{
		// The wait elements are toggled only when interactableElements is assigned.
		if (interactableElements != null)
		{
			interactableElements.SetActive(true);
			waitElements.SetActive(false);
		}
		// Cancelling a running hide keeps the popup open when it is reused while closing.
		if (isHiding)
		{
			CancelHide();
		}
		titleText.text = LocalisationManager.LocalizedStringOrSource(titleKey);
		descText.text = LocalisationManager.LocalizedStringOrSource(titleDesc);
		buttonText.text = LocalisationManager.LocalizedStringOrSource(titleButton);
		mainCallback = buttonCallback;
	}

	public void SetWaitPopup(string titleKey)
	{
		interactableElements.SetActive(false);
		waitElements.SetActive(true);
		if (isHiding)
		{
			CancelHide();
		}
		// Clearing the callback makes the main button only close the popup.
		mainCallback = null;
		titleText.text = LocalisationManager.LocalizedStringOrSource(titleKey);
	}

	private void SetCharPosition()
	{
		// Child 0 holds the model; it is reset to scale 1 and pulled to z -70, with a different
		// angle for characters that need special rotation.
		clone.transform.GetChild(0).localScale = new Vector3(1f, 1f, 1f);
		clone.transform.GetChild(0).localPosition = new Vector3(0f, 0f, -70f);
		clone.transform.GetChild(0).localEulerAngles = ((!shopItem.NeedsSpecialRotation()) ? new Vector3(5f, 35f, 10f) : new Vector3(0f, -30f, 35f));
		// Particle objects on the preview are switched off, and the skin's effects are switched to
		// their GUI variants.
		ParticleSystem[] componentsInChildren = clone.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			particleSystem.gameObject.SetActive(false);
		}
		SkinComponent skinComponent = clone.SkinComponent;
		if (skinComponent != null)
		{
			skinComponent.SwitchEffectsGUI(true);
			skinComponent.SkullSwitchEffectsGUI(true);
			skinComponent.PopCornSwitchEffectGUI(true);
		}
	}

	private void Update()
	{
		// The countdown is recalculated every frame while the popup is enabled, and Escape closes
		// it.
		TimeSetter();
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HidePopup();
		}
	}

	private void CloseButton_OnClick()
	{
		HidePopup();
	}

	private void RouletteAndClose()
	{
		// ClaimingRewards stays true only while the free roulette opens, the next mission is set,
		// the popup hides and the coins panel is finished.
		SingletonMonoBehaviour<StatisticsManager>.Instance.ClaimingRewards = true;
		SingletonMonoBehaviour<UIManager>.Instance.GetModal<RoulettePanelPopup>().ShowFree();
		SingletonMonoBehaviour<DailyChallengeManager>.Instance.SetCurrentMission();
		HidePopup();
		// Finish on the coins panel unsubscribes it from coin changes.
		SingletonMonoBehaviour<UIManager>.Instance.GetOverlay<CoinsPanel>().Finish();
		SingletonMonoBehaviour<StatisticsManager>.Instance.ClaimingRewards = false;
	}

	public virtual void MainButton_OnClick()
	{
		// The popup hides before the callback runs.
		HidePopup();
		if (mainCallback != null)
		{
			mainCallback();
		}
	}

	private void HidePopup()
	{
		// Destroying the preview and icons here keeps the next InitDailyMission from stacking new
		// ones beside the old.
		if (clone != null)
		{
			UnityEngine.Object.Destroy(clone.gameObject);
		}
		for (int i = 0; i < pickupImages.Count; i++)
		{
			UnityEngine.Object.Destroy(pickupImages[i]);
		}
		Hide();
	}

	private void TimeSetter()
	{
		// Counts down to the end of an active challenge, otherwise to the next activation.
		int secondsLeft = (SingletonMonoBehaviour<DailyChallengeManager>.Instance.IsChallengeActive ? ((int)SingletonMonoBehaviour<DailyChallengeManager>.Instance.SecondsLeftToCompleteChallenge) : ((int)SingletonMonoBehaviour<DailyChallengeManager>.Instance.SecondsLeftToActivate));
		int hours = secondsLeft / 60 / 60;
		int minutes = (secondsLeft - hours * 60) / 60;
		int seconds = secondsLeft - hours * 60 * 60 - minutes * 60;
		TimeSpan timeSpan = new TimeSpan(hours, minutes, seconds);
		// The label text chooses its prefix from SavedMission.IsActive, not from
		// IsChallengeActive, and formats the time as hh:mm:ss.
		if (SingletonMonoBehaviour<DailyChallengeManager>.Instance.SavedMission.IsActive)
		{
			timerLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.popup.daily") + string.Format("{0:hh\\:mm\\:ss}", timeSpan);
		}
		else
		{
			timerLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.pupup.nextdaily") + " " + string.Format("{0:hh\\:mm\\:ss}", timeSpan);
		}
	}
}
