/*
 * Shows an incentive popup for connecting to Facebook. Awake fills the localized texts and the
 * reward counts from online settings, then has the ResultPanel menu set its roulette model.
 * Initialize must run first so the buttons are wired. Closing, by button or Escape, hides the
 * popup and, unless the game is on the Characters screen, moves to Result and evaluates missions.
 * The main button does the same, then starts a Facebook login when not logged in and the network
 * is reachable.
 */
using System;
using DG.Tweening;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FacebookPopUp : PanelPopup
{
	[SerializeField]
	protected Button closeButton;

	[SerializeField]
	protected Button mainButton;

	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private TextMeshProUGUI subTitle;

	[SerializeField]
	private TextMeshProUGUI buttonText;

	[SerializeField]
	private TextMeshProUGUI candyReward;

	[SerializeField]
	private TextMeshProUGUI headStarReward;

	[SerializeField]
	private TextMeshProUGUI reviveReward;

	[SerializeField]
	private GameObject interactableElements;

	[SerializeField]
	private GameObject waitElements;

	private const string TITLE = "ui.popup.facebook.title";

	private const string SUB_TITLE = "ui.popup.facebook.subtitle";

	private const string CONNECT_NOW = "ui.popup.facebook.connect";

	private Action mainCallback;

	public override void Initialize(Transform active, Transform inactive)
	{
		base.Initialize(active, inactive);
		closeButton.onClick.AddListener(CloseButton_OnClick);
		mainButton.onClick.AddListener(MainButton_OnClick);
	}

	/// <summary>
	/// Awake runs once per instance, so the texts and rewards show the settings from the first
	/// activation. Each count gets an "X" prefix: 3 revives shows "X3".
	/// </summary>
	private void Awake()
	{
		titleText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(TITLE);
		subTitle.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(SUB_TITLE);
		buttonText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(CONNECT_NOW);
		candyReward.text = "X" + OnlineSettingsManager.Settings.fbRewardCandies;
		headStarReward.text = "X" + OnlineSettingsManager.Settings.fbRewardHeadStart;
		reviveReward.text = "X" + OnlineSettingsManager.Settings.fbRewardRevives;
		StartModel();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseButton_OnClick();
		}
	}

	/// <summary>
	/// On the Characters screen the state is left unchanged. From any other state the popup
	/// switches to Result and runs mission evaluation.
	/// </summary>
	private void CloseButton_OnClick()
	{
		Hide();
		if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Characters)
		{
		}
		else
		{
			SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
			SingletonMonoBehaviour<MissionManager>.Instance.Evaluate();
		}
	}

	public virtual void MainButton_OnClick()
	{
		Hide();
		if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Characters)
		{
			SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Characters;
		}
		else
		{
			SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
			SingletonMonoBehaviour<MissionManager>.Instance.Evaluate();
		}
		// The offline branch overrides the state set above, so a player on the Characters screen
		// with no network still ends up in Result.
		if (!FB.IsLoggedIn)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
			}
			else
			{
				SingletonMonoBehaviour<FBManager>.Instance.FBLogIn();
			}
		}
	}

	private void StartModel()
	{
		ResultPanel menu = SingletonMonoBehaviour<UIManager>.Instance.GetMenu<ResultPanel>();
		menu.SetRouletteModel();
	}
}
