/*
 * Celebrates a new high score with effects and decides what follows. Show picks a share or OK
 * button based on COPPA, copies the fake Facebook rivals sorted by descending score, shows the
 * high score, schedules sparkles and a punch scale, and starts RandomExplosion every 0.75 s. The
 * repeat runs until it is cancelled on close, share or disable. Closing calls GoToResult, which
 * may record a daily-challenge score and open the leaderboard. It may instead trigger the Facebook
 * incentive on one randomly chosen session game, or else go to Result. Share encodes textures to
 * PNG and passes text and bytes to an Android plugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HighscorePanelPopup : PanelPopup
{
	private const string SHARE_POSTFIX_KEY = "ui.popup.highscore.share.postfix";

	private const string SHARE_IMAGE_PATH = "share_image.png";

	[SerializeField]
	private TextMeshProUGUI highScoreLabel;

	[SerializeField]
	private Transform highScoreTransform;

	[SerializeField]
	private Texture2D imageShared;

	[SerializeField]
	private Texture2D newImageShare;

	private WWW sharedImage;

	[SerializeField]
	[Header("Effects")]
	private Transform fullScreenEffectableTransform;

	[SerializeField]
	private GameObject confettiFX;

	[SerializeField]
	private GameObject explosionFX;

	[SerializeField]
	private float startFXDelay;

	[SerializeField]
	private GameObject startFX;

	[SerializeField]
	private RectTransform newTop;

	[SerializeField]
	private ParticleSystem sparkles;

	[Header("Small explosions")]
	[SerializeField]
	private float[] boomDurations;

	[SerializeField]
	private float[] boomDelays;

	[SerializeField]
	private Vector3[] boomPositions;

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Button shareButton;

	[SerializeField]
	private Button okButton;

	[SerializeField]
	private ParticleSystem highscoreParticle;

	[SerializeField]
	private ParticleSystem highScoreExplosions;

	[SerializeField]
	private GameObject shareGameObject;

	[SerializeField]
	private GameObject okGameObject;

	private GameObject confettiFXCopy;

	private GameObject startFXCopy;

	/// <summary>
	/// Class and method names passed to AndroidPlugin.CallStatic when sharing.
	/// </summary>
	public static string SHARING_MANAGER = "com.veltano.android.SharingManager";

	public static string SHARING_IMAGE = "ShareImage";

	private GameManager gameManager;

	/// <summary>
	/// Holds every task scheduled by the small-explosion chain.
	/// </summary>
	private Queue<SchedulerTask> explosionsTaskQueue = new Queue<SchedulerTask>();

	private LeaderBoardPanel lbpanel;

	public int CurrentCoins;

	/// <summary>
	/// Session game count, 2 to 4, on which the Facebook incentive may show. It is picked once in
	/// Start.
	/// </summary>
	private int randomRun;

	/// <summary>
	/// Sorted by descending score, so the last entry is the weakest rival that ShowDaily checks.
	/// </summary>
	private List<FacebookUser> rivals;

	public override void Initialize(Transform active, Transform inactive)
	{
		base.Initialize(active, inactive);
		closeButton.onClick.AddListener(CloseButton_OnClick);
		shareButton.onClick.AddListener(ShareButton_OnClick);
		okButton.onClick.AddListener(CloseButton_OnClick);
	}

	private void Start()
	{
		// InstanceIfExist is used here. GoToResult later writes to this cached reference.
		gameManager = SingletonMonoBehaviour<GameManager>.InstanceIfExist;
		lbpanel = SingletonMonoBehaviour<UIManager>.Instance.GetModal<LeaderBoardPanel>();
		randomRun = RandomRun();
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		CancelInvoke("RandomExplosion");
	}

	protected override void Show()
	{
		base.Show();
		okGameObject.SetActive(SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);
		shareGameObject.SetActive(!SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);
		rivals = new List<FacebookUser>(SingletonMonoBehaviour<FBManager>.Instance.fakeFBUsers);
		rivals = rivals.OrderByDescending((FacebookUser i) => i.score).ToList();
		highScoreLabel.text = SingletonMonoBehaviour<StatisticsManager>.Instance.HighScore.ToString();
		// Sparkles start after the base class's movementDuration, and the label punch runs at 0.6
		// s.
		SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
		{
			sparkles.Play();
		}, movementDuration);
		SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
		{
			highScoreTransform.DOPunchScale(new Vector2(1.3f, 1.3f), fadeDuration, 10, 1f);
		}, 0.6f);
		// Started by method name. Every CancelInvoke must use the same string to stop it.
		InvokeRepeating("RandomExplosion", 0f, 0.75f);
	}

	private void CloseButton_OnClick()
	{
		// GoToResult runs while rivals and randomRun are still set up, and Hide comes after.
		GoToResult();
		CancelInvoke("RandomExplosion");
		Hide();
	}

	public static string ScreenShotName()
	{
		return $"{Application.persistentDataPath}/ScreenShot.png";
	}

	private void ShareButton_OnClick()
	{
		CancelInvoke("RandomExplosion");
		// newImageShare is written to the screenshot path. The plugin receives imageShared's bytes
		// with the text "<postfix> <score>", e.g. a score of 1200 gives the postfix followed by
		// 1200.
		byte[] bytes = newImageShare.EncodeToPNG();
		string imagePath = ScreenShotName();
		string subject = "High Score";
		File.WriteAllBytes(imagePath, bytes);
		int highScore = SingletonMonoBehaviour<StatisticsManager>.Instance.HighScore;
		string shareQuestion = LocalisationManager.LocalizedStringOrSource(SHARE_POSTFIX_KEY) + " " + highScore + "?";
		string escapedLink = Uri.EscapeDataString("https://apps.example/app/id0000000000");
		string shareText = LocalisationManager.LocalizedStringOrSource(SHARE_POSTFIX_KEY) + " " + highScore;
		byte[] sharedImageBytes = imageShared.EncodeToPNG();
		AndroidPlugin.Instance.CallStatic(SHARING_MANAGER, SHARING_IMAGE, new object[2] { shareText, sharedImageBytes });
	}

	private void Update()
	{
		// Escape acts only while the game state is Popup, so it stays inert once another state
		// takes over.
		if (Input.GetKeyDown(KeyCode.Escape) && SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Popup)
		{
			CloseButton_OnClick();
		}
	}

	/// <summary>
	/// Each boomDurations entry gets its own chain. It first fires after boomDelays[i], spawns
	/// explosionFX at boomPositions[i], destroys it after boomDurations[i], then reschedules
	/// itself. Both other arrays must be at least as long. indexCopy gives each closure its own
	/// index.
	/// </summary>
	private void StartLittleExplosions()
	{
		for (int i = 0; i < boomDurations.Length; i++)
		{
			int indexCopy = i;
			SchedulerTask item = SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
			{
				GameObject explosion = UnityEngine.Object.Instantiate(explosionFX, fullScreenEffectableTransform);
				explosion.transform.localPosition = boomPositions[indexCopy];
				UnityEngine.Object.Destroy(explosion, boomDurations[indexCopy]);
				SingletonMonoBehaviour<SoundManager>.Instance.Play((UnityEngine.Random.Range(0f, 1f) > 0.5f) ? "new_fireworks_1" : "new_fireworks_2", false);
				RescheduleExplosion(indexCopy);
			}, boomDelays[i]);
			explosionsTaskQueue.Enqueue(item);
		}
	}

	private void RandomExplosion()
	{
		// The integer Random.Range excludes its upper bound, so x falls in -3..2 and y in 95..104
		// at depth 90.
		float x = UnityEngine.Random.Range(-3, 3);
		float y = UnityEngine.Random.Range(95, 105);
		Vector3 position = new Vector3(x, y, 90f);
		ParticleSystem clone = UnityEngine.Object.Instantiate(highScoreExplosions, position, Quaternion.identity);
		clone.Play();
		// Each clone is destroyed one second after it starts playing.
		SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
		{
			UnityEngine.Object.Destroy(clone.gameObject);
		}, 1f);
		int num = UnityEngine.Random.Range(0, 2);
		AudioManager.PlayAudioWithKey((UnityEngine.Random.Range(0f, 1f) > 0.5f) ? "new_fireworks_1" : "new_fireworks_2");
	}

	/// <summary>
	/// Schedules the same body after boomDurations[index], so the explosion repeats at that
	/// interval, each task being enqueued.
	/// </summary>
	private void RescheduleExplosion(int index)
	{
		int indexCopy = index;
		SchedulerTask item = SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate
		{
			GameObject explosion = UnityEngine.Object.Instantiate(explosionFX, fullScreenEffectableTransform);
			explosion.transform.localPosition = boomPositions[indexCopy];
			UnityEngine.Object.Destroy(explosion, boomDurations[indexCopy]);
			SingletonMonoBehaviour<SoundManager>.Instance.Play((UnityEngine.Random.Range(0f, 1f) > 0.5f) ? "new_fireworks_1" : "new_fireworks_2", false);
			RescheduleExplosion(indexCopy);
		}, boomDurations[index]);
		explosionsTaskQueue.Enqueue(item);
	}

	private void GoToResult()
	{
		if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsFirstFlowCompleted)
		{
			// This branch runs when score ≥ session high ≥ daily score and the daily challenge is
			// open. For example, score 500, session 400 and daily 300 set both values to 500. If
			// the weakest rival has 450, the leaderboard opens.
			if (SingletonMonoBehaviour<StatisticsManager>.Instance.Score >= SingletonMonoBehaviour<StatisticsManager>.Instance.SessionHighScore && SingletonMonoBehaviour<StatisticsManager>.Instance.SessionHighScore >= SingletonMonoBehaviour<StatisticsManager>.Instance.DailyScore && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyChallengeCompleted)
			{
				SingletonMonoBehaviour<StatisticsManager>.Instance.SessionHighScore = SingletonMonoBehaviour<StatisticsManager>.Instance.Score;
				SingletonMonoBehaviour<StatisticsManager>.Instance.DailyScore = SingletonMonoBehaviour<StatisticsManager>.Instance.SessionHighScore;
				if (ShowDaily())
				{
					SingletonMonoBehaviour<GameManager>.Instance.UpdateDailyChallenge(SingletonMonoBehaviour<StatisticsManager>.Instance.DailyScore);
					SingletonMonoBehaviour<UIManager>.Instance.OpenModal<LeaderBoardPanel>();
					// If the leaderboard takes the planned incentive game, randomRun moves to the
					// next game.
					if (SingletonMonoBehaviour<StatisticsManager>.Instance.SessionGamesCount == randomRun)
					{
						randomRun++;
					}
				}
				else if (!ShowDaily() && SingletonMonoBehaviour<StatisticsManager>.Instance.FBSessionAppereance >= SingletonMonoBehaviour<StatisticsManager>.Instance.AfterOnBoardingSessionCount)
				{
					ShowFBPopUpCheck();
				}
				else
				{
					gameManager.CurrentGameState = GameState.Result;
				}
			}
			else if (!ShowDaily() && SingletonMonoBehaviour<StatisticsManager>.Instance.FBSessionAppereance >= SingletonMonoBehaviour<StatisticsManager>.Instance.AfterOnBoardingSessionCount)
			{
				ShowFBPopUpCheck();
			}
			else
			{
				gameManager.CurrentGameState = GameState.Result;
			}
		}
		else
		{
			gameManager.CurrentGameState = GameState.Result;
		}
	}

	/// <summary>
	/// Compares the daily score with the lowest remaining rival. Beating one while the challenge is
	/// open removes it, so the next win must beat the next-lowest. An empty list throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public bool ShowDaily()
	{
		FacebookUser facebookUser = rivals[rivals.Count - 1];
		if (SingletonMonoBehaviour<StatisticsManager>.Instance.DailyScore > facebookUser.score)
		{
			if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyChallengeCompleted)
			{
				return false;
			}
			rivals.RemoveAt(rivals.Count - 1);
			return true;
		}
		return false;
	}

	public int RandomRun()
	{
		// The integer Random.Range excludes its upper bound, so the result is 2, 3 or 4.
		int result = UnityEngine.Random.Range(2, 5);
		return result;
	}

	/// <summary>
	/// NValue grows by 2 each time. The threshold doubles while below 17, then grows by 7, e.g. 4 →
	/// 8 → 16 → 32 → 39 → 46.
	/// </summary>
	private void UpdateOnboardingCount()
	{
		SingletonMonoBehaviour<StatisticsManager>.Instance.NValue += 2;
		int num = SingletonMonoBehaviour<StatisticsManager>.Instance.NValue;
		if (SingletonMonoBehaviour<StatisticsManager>.Instance.AfterOnBoardingSessionCount < 17)
		{
			SingletonMonoBehaviour<StatisticsManager>.Instance.AfterOnBoardingSessionCount *= 2;
			return;
		}
		num = 7;
		SingletonMonoBehaviour<StatisticsManager>.Instance.AfterOnBoardingSessionCount += num;
	}

	private void ShowFBPopUpCheck()
	{
		// The incentive shows only on the exact game count equal to randomRun. It then raises the
		// threshold so the next offer comes later, and marks it shown.
		if (SingletonMonoBehaviour<StatisticsManager>.Instance.SessionGamesCount == randomRun)
		{
			gameManager.CurrentGameState = GameState.FacebookIncentive;
			UpdateOnboardingCount();
			SingletonMonoBehaviour<StatisticsManager>.Instance.IsFBIncentivizeShown = true;
		}
		else
		{
			gameManager.CurrentGameState = GameState.Result;
		}
	}
}
