/*
 * Drives the in-game HUD panel that shows the running distance score, floating pickup points, the
 * multiplier tag, the mission-complete banner and, outside play, the player's level bar. It
 * listens to StatisticsManager's static distance, mission and experience events between OnEnable
 * and OnDisable, and reads GameManager's state to choose between the score block (Game or Pause)
 * and the level block (any other state). Most motion is DOTween anchor, move or punch tweens, with
 * Scheduler delays for the parts that must reverse later. Pickup points are credited to the
 * session total only when their flying label lands on the score.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DistancePanel : PanelBase
{
	private const string MULTIPLIER_TEXT = "<space=1.2em><font=\"BOONTOOK-MON-ULTRA SDF\" material=\"BOONTOOK-MON-ULTRA SDF Underlay Yellow\"><color=#FEF135FF>x2</font>";

	private Camera WorldCamera;

	[Header("Score")]
	[SerializeField]
	private TextMeshProUGUI distanceLabel;

	[SerializeField]
	private TextMeshProUGUI scorePointsLabel;

	[SerializeField]
	private Transform scorePointsLabelTransform;

	[SerializeField]
	private GameObject scorePointsLabelGameObject;

	[Header("Effects+Scales")]
	[SerializeField]
	private RectTransform scoreTransform;

	[SerializeField]
	private RectTransform missionComplete;

	[SerializeField]
	private ParticleSystem particleMission;

	[SerializeField]
	private TextMeshProUGUI multiplierLabel;

	private StatisticsManager statisticsManager;

	[SerializeField]
	[Header("Display Level")]
	private Image levelProgress;

	[SerializeField]
	private TextMeshProUGUI levelLabel;

	[SerializeField]
	private RectTransform LevelDisplayTransform;

	[SerializeField]
	private RectTransform levelBarTransform;

	[SerializeField]
	private ParticleSystem sparkles;

	private int levelExperience;
	private int currentExperience;

	private Color blueColor = new Color32(0, 171, 255, byte.MaxValue);

	private bool previousMultiplier;

	private int previousScore;

	private bool delay;

	private int currentXpPoints;

	private float _fillAmount;

	[SerializeField]
	private float scaleScoreTweenerDelay = 0.3f;

	public static event Action UnpauseOnScreenTapped;

	public event Action<bool> OnExpereienceStop;

	public override void Initialize(Transform active, Transform inactive)
	{
		base.Initialize(active, inactive);
		statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
		// Index 1 needs at least two cameras in the scene; with fewer, the array access throws.
		WorldCamera = Camera.allCameras[1];
	}

	private void OnEnable()
	{
		// Refreshes the level bar and clears the distance text before subscribing, so a re-enabled
		// panel never shows a stale score.
		DisplayLevel(0);
		distanceLabel.text = string.Empty;
		StatisticsManager.OnDistanceChange += StatisticsManager_OnDistanceChanged;
		StatisticsManager.OnMissionCompleted += DisplayMissionComplete;
		StatisticsManager.OnExperienceChanged += DisplayLevel;
	}

	private void OnDisable()
	{
		StatisticsManager.OnDistanceChange -= StatisticsManager_OnDistanceChanged;
		StatisticsManager.OnMissionCompleted -= DisplayMissionComplete;
		StatisticsManager.OnExperienceChanged -= DisplayLevel;
	}

	/// <summary>
	/// Runs every frame on the start screen, but DisplayLevel only does work on frames where
	/// GameManager's current and previous states differ.
	/// </summary>
	private void Update()
	{
		if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.TapToStart)
		{
			DisplayLevel(0);
		}
	}

	/// <summary>
	/// Swaps the visible block with no animation; Show below does the same swap with slide-in
	/// tweens.
	/// </summary>
	public void ShowInfo()
	{
		if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Game || SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Pause)
		{
			scoreTransform.gameObject.SetActive(true);
			LevelDisplayTransform.gameObject.SetActive(false);
		}
		else
		{
			scoreTransform.gameObject.SetActive(false);
			LevelDisplayTransform.gameObject.SetActive(true);
		}
	}

	public void HideInfo()
	{
		Hide();
	}

	protected override void Show()
	{
		base.Show();
		if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Game || SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Pause)
		{
			scoreTransform.gameObject.SetActive(true);
			// A zero-duration tween snaps the block to its start offset, and the next line slides
			// it into place, so it rises 100 units in 0.15s.
			scoreTransform.DOAnchorPosY(-100f, 0f);
			scoreTransform.DOAnchorPosY(0f, 0.15f);
			LevelDisplayTransform.gameObject.SetActive(false);
			multiplierLabel.text = string.Empty;
		}
		else
		{
			scoreTransform.gameObject.SetActive(false);
			LevelDisplayTransform.gameObject.SetActive(true);
			LevelDisplayTransform.DOAnchorPosY(-75f, 0f);
			LevelDisplayTransform.DOAnchorPosY(-50f, 0.15f);
		}
	}

	protected override void Hide()
	{
		scoreTransform.DOAnchorPosY(-100f, 0f);
		// base.Hide is passed as the completion callback, so the panel finishes hiding only when
		// the slide tween ends.
		scoreTransform.DOAnchorPosY(0f, 0.1f).OnComplete(new TweenCallback(base.Hide));
		scoreTransform.gameObject.SetActive(false);
		LevelDisplayTransform.DOAnchorPosY(-200f, 0f);
		LevelDisplayTransform.DOAnchorPosY(100f, 0.1f).OnComplete(new TweenCallback(base.Hide));
		LevelDisplayTransform.gameObject.SetActive(false);
	}

	public void InstantiateScorePoints(int scorePoints, Vector3 originalPosition)
	{
		// Finishing the previous flight with callbacks fires its OnComplete, so points already in
		// the air are credited before the label is reused.
		scorePointsLabelTransform.DOComplete(true);
		scorePointsLabelGameObject.SetActive(true);
		string text = ((!SingletonMonoBehaviour<StatisticsManager>.Instance.IsMultiplierActive) ? scorePoints.ToString() : (scorePoints + " <color=#FFBA00FF>x2</color>"));
		scorePointsLabel.text = text;
		// Shifts the world position 3.35 left and halves its height plus 100 to get the label's
		// start point; for example, y = 40 gives y = 120.
		originalPosition.x -= 3.35f;
		originalPosition.y = originalPosition.y / 2f + 100f;
		scorePointsLabelTransform.position = originalPosition;
		Vector3 position = scoreTransform.position;
		position.x -= 0.6f;
		// The label flies to 0.6 left of the score over 1s; the bounce and the addition to
		// PointsPickupsSession both wait for it to arrive.
		scorePointsLabelTransform.DOMove(position, 1f).OnComplete(delegate
		{
			scorePointsLabelGameObject.SetActive(false);
			BounceScore(0.5f);
			SingletonMonoBehaviour<StatisticsManager>.Instance.PointsPickupsSession += scorePoints;
		});
	}

	public void BounceScore(float bounceFactor)
	{
		// Completing any running scale tween first keeps repeated punches from stacking on a scale
		// that is mid-punch.
		scoreTransform.DOComplete();
		scoreTransform.DOPunchScale(new Vector3(bounceFactor, bounceFactor, 1f), 0.3f);
	}

	private void DisplayLevel(int expPoints)
	{
		// Only refreshes on frames where GameManager's current and previous states differ.
		if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState != SingletonMonoBehaviour<GameManager>.Instance.PreviousGameState)
		{
			levelLabel.text = string.Format(LocalisationManager.LocalizedStringOrSource("ui.startpanel.level"), SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience);
			currentExperience = SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelExperience;
			// Experience size of the current level is 36 plus the level squared; for level 5 that
			// is 36 + 25 = 61.
			levelExperience = 36 + SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience * SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience;
			levelProgress.fillAmount = (float)(currentExperience + levelExperience) / (float)levelExperience;
			// Level-up effect: the bar grows to 1.2, flashes green then back to blue, and slides
			// to x 116; after 1s the Scheduler restores scale 1 and x 106.2. Clearing IslevelingUp
			// makes the effect play once per level-up.
			if (SingletonMonoBehaviour<StatisticsManager>.Instance.IslevelingUp)
			{
				levelBarTransform.DOScale(1.2f, 0.1f);
				levelProgress.DOColor(Color.green, 0.5f).OnComplete(delegate
				{
					levelProgress.DOColor(blueColor, 0.5f);
				});
				levelBarTransform.DOLocalMoveX(116f, 1f);
				SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
				{
					levelBarTransform.DOScale(1f, 0.1f);
					levelBarTransform.DOLocalMoveX(106.2f, 0.1f);
				}, 1f);
				SingletonMonoBehaviour<StatisticsManager>.Instance.IslevelingUp = false;
				sparkles.Play();
			}
			// Keeps the stored Level in step with the level derived from total experience.
			if (SingletonMonoBehaviour<StatisticsManager>.Instance.Level != SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience)
			{
				SingletonMonoBehaviour<StatisticsManager>.Instance.Level = SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience;
			}
		}
	}

	private void SetActiveForGameObjects(bool isActive, params GameObject[] objects)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].SetActive(isActive);
		}
	}

	/// <summary>
	/// Only when coming from Game or Popup does the score punch, after scaleScoreTweenerDelay; the
	/// coin sound plays only once GamesCount is above 1.
	/// </summary>
	private void ResultState(GameState prevState)
	{
		if (prevState == GameState.Game || prevState == GameState.Popup)
		{
			SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
			{
				scoreTransform.DOPunchScale(new Vector3(0.2f, 0.2f, 1f), 0.2f);
				if (SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount > 1)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.Play("multiplier_coins", false);
				}
			}, scaleScoreTweenerDelay);
		}
	}

	private void BounceScoreIfNeeded(int currentScore)
	{
		// Bounces on each positive multiple of 100: 200 bounces, 0 and 250 do not.
		if (currentScore > 0 && currentScore % 100 == 0)
		{
			BounceScore(0.2f);
		}
	}

	private void SkipButton_OnClick()
	{
		SingletonMonoBehaviour<GameManager>.Instance.StopGameStateTask();
	}

	private void StatisticsManager_OnDistanceChanged(int distance)
	{
		distanceLabel.text = string.Empty;
		// A zero distance leaves the label empty and skips the multiplier text and the bounce.
		if (distance == 0)
		{
			return;
		}
		// The multiplier tag is written only when the multiplier differs from 1; otherwise it
		// keeps the value Show cleared it to.
		if (SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier != 1f)
		{
			multiplierLabel.text = "x" + SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier.ToString();
		}
		distanceLabel.text = distance.ToString();
		// Comparing with the last value stops a repeated distance event from bouncing the score
		// twice.
		if (previousScore != distance)
		{
			BounceScoreIfNeeded(distance);
		}
		previousScore = distance;
	}

	private void DisplayMissionComplete(bool b)
	{
		// On true, the banner slides to y -90 with particles and slides back to 0 after 2s; false
		// does nothing.
		if (b)
		{
			missionComplete.DOAnchorPosY(-90f, 0.5f);
			particleMission.Play();
			SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
			{
				missionComplete.DOAnchorPosY(0f, 0.5f);
			}, 2f);
		}
	}
}
