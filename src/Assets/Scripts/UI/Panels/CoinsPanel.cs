/*
 * Shows the player's coin total with a slide-in panel, a punch on every change and a button that
 * opens the shop. Init subscribes to StatisticsManager.OnCoinsChanged and Finish unsubscribes, so
 * the two must be called in pairs to avoid duplicate handlers. In the Result state a coroutine
 * counts the label up from the Save Me popup's coin value to the new total, growing the button and
 * playing particles as it goes.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoinsPanel : PanelBase
{
    [SerializeField]
    private TextMeshProUGUI amountLabel;
    [SerializeField]
    private ParticleSystem coinsParticles;
    [SerializeField]
    private Button coinButton;
    private SaveMePanelPopup saveMe;
    private int coinsToShow;
    private float counter;
    private Mission mission;
    private float maxScale = 1.5f;

    private void Awake()
	{
		// Caches the Save Me popup once; UpdateCoins uses its CurrentCoins as the starting point
		// of the count-up.
		this.saveMe = SingletonMonoBehaviour<UIManager>.Instance.GetModal<SaveMePanelPopup>();
	}

    public override void Init()
    {
        base.Init();
        this.coinButton.onClick.AddListener(CoinShopButton);
		StatisticsManager.OnCoinsChanged += StatisticsManager_OnCoinsChanged;
		// Sets the label right away, because the event handler only runs on later changes.
		this.amountLabel.text = SingletonMonoBehaviour<StatisticsManager>.Instance.Coins.ToString();
    }

    public override void Finish()
    {
        base.Finish();
        StatisticsManager.OnCoinsChanged -= StatisticsManager_OnCoinsChanged;
    }

	public void CoinShopButton()
	{
		// Entering the shop closes the DistancePanel modal.
		SingletonMonoBehaviour<StatisticsManager>.Instance.IsOpenedCoinsNeeded = false;
		SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Shop;
		SingletonMonoBehaviour<UIManager>.Instance.CloseModal<DistancePanel>();
	}

	private void StatisticsManager_OnCoinsChanged(int newCoins)
	{
		this.amountLabel.rectTransform.DOComplete();
		this.amountLabel.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.3f, 10, 1f);
		if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.Result)
		{
			StartCoroutine(UpdateCoins(newCoins));
		}
		else
		{
			this.amountLabel.text = newCoins.ToString();
		}
	}

	protected override void Show()
	{
		base.Show();
		// Snaps the panel 400 units to the right, then eases it back to 0 over 0.7s.
		this.Rect.DOAnchorPosX(400f, 0f);
		this.Rect.DOAnchorPosX(0f, 0.7f).SetEase(Ease.InOutExpo);
	}

	protected override void Hide()
	{
		// Slides out before calling base.Hide, and shrinks the coin button back from any count-up
		// growth.
		this.Rect.DOAnchorPosX(400f, 0.3f).SetEase(Ease.InOutExpo).OnComplete(base.Hide);
		this.coinButton.image.rectTransform.DOScale(1f, 0.5f);
	}

	private IEnumerator UpdateCoins(int newCoins)
	{
		// Example: new total 150 and popup value 100 give 50 steps from 100 to 150. The wait drops
		// by 0.001s per step from 0.05s, so the 50th wait is 0. The button gains 0.005 scale per
		// step until it reaches maxScale 1.5.
		if (newCoins > this.saveMe.CurrentCoins)
		{
			this.coinsParticles.Play();
			this.coinsToShow = newCoins - this.saveMe.CurrentCoins;
			int shownCoins = newCoins - this.coinsToShow;
			float delay = 0.05f;
			while (this.coinsToShow > 0)
			{
				this.coinsToShow--;
				shownCoins++;
				delay -= 0.001f;
				if (this.coinButton.image.rectTransform.localScale.x < this.maxScale)
				{
					this.coinButton.image.rectTransform.localScale += new Vector3(0.005f, 0.005f, 0.005f);
				}
				this.amountLabel.text = shownCoins.ToString();
				yield return new WaitForSeconds(delay);
			}
			this.coinButton.image.rectTransform.DOScale(1f, 0.5f);
			this.coinsParticles.Stop();
		}
		else
		{
			// With no gain over the popup value, the label is set with no count-up.
			this.amountLabel.text = newCoins.ToString();
		}
		yield break;
	}
}
