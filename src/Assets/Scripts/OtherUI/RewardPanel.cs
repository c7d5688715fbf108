/*
 * Shows a short popup when the player gains coins, headstarts, revive tokens or character tokens.
 * Initialize subscribes to StatisticsManager and ShopItemCharacter events. Each handler works out
 * the gain and calls ShowReward, which sets the icon and label and opens the panel, or refreshes
 * it in place through UpdateReward if it is already open. Update counts closeTime down while the
 * panel is active and calls Finish once it drops below zero. Finish then runs the next queued
 * reward, if there is one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class RewardPanel : PanelBase
{
    /// <summary>
    /// Indexes into the tokens sprite array, read through GetToken.
    /// </summary>
    public class Token
    {
        public const int COIN      = 0;
        public const int REVIVE    = 1;
        public const int HEADSTART = 2;
    }

    [SerializeField] private UnityEngine.Sprite[] tokens;
    [SerializeField] private TextMeshProUGUI amountLabel;
    [SerializeField] private Image iconImage;

    private string valueText;

    private int endValue;
    private string endValueText;

    private bool isHidding;

    float closeTime = 1.5f;

    private Queue<System.Action> queuedRewards = new Queue<System.Action>();
    private List<System.Action> rewardArray = new List<System.Action>();

    /// <summary>
    /// Returns null for an out-of-range id, so a missing sprite leaves the icon empty rather than
    /// throwing.
    /// </summary>
    public UnityEngine.Sprite GetToken(int id)
    {
        if (id >= 0 && id < tokens.Length)
        {
            return tokens[id];
        }

        return null;
    }

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);

        StatisticsManager.OnCoinsChanged += StatisticsManager_OnCoinsChanged;
        StatisticsManager.OnHeadstartsChanged += StatisticsManager_OnHeadstartsChanged;
        StatisticsManager.OnReviveTokensChanged += StatisticsManager_OnReviveTokensChanged;

        ShopItemCharacter.OnTokenChange += ShopItemCharacter_OnTokenChange;
    }

    /// <summary>
    /// The gain is the new total minus the total StatisticsManager still reports: 120 new against
    /// 100 gives 20, shown as 120. Coin gains only show while the game state is Game.
    /// </summary>
    private void StatisticsManager_OnCoinsChanged(int newCoins)
    {
        int value = newCoins - StatisticsManager.Instance.Coins;

        if (value > 0 && GameManager.Instance.CurrentGameState == GameState.Game)
        {
            ShowReward(StatisticsManager.Instance.Coins, value, GetToken(Token.COIN));
        }
    }

    private void StatisticsManager_OnHeadstartsChanged(int headstarts)
    {
        int value = headstarts - StatisticsManager.Instance.Headstarts;

        if (value > 0)
        {
            ShowReward(StatisticsManager.Instance.Headstarts, value, GetToken(Token.HEADSTART));
        }
    }

    private void StatisticsManager_OnReviveTokensChanged(int tokens)
    {
        int value = tokens - StatisticsManager.Instance.ReviveTokens;

        if (value > 0)
        {
            ShowReward(StatisticsManager.Instance.ReviveTokens, value, GetToken(Token.REVIVE));
        }
    }

    /// <summary>
    /// Here tokens is the gained amount, so with CharacterTokens at 5 and a gain of 2, the starting
    /// value is 3 and the end value is 5.
    /// </summary>
    private void ShopItemCharacter_OnTokenChange(ShopItemCharacter item, int tokens)
    {
        if (tokens > 0)
        {
            int value = item.CharacterTokens;

            ShowReward(value - tokens, tokens, item.TokenImage);
        }
    }

    private void ShowReward(int value, int amount, Sprite icon)
    {
        // An open panel is refreshed in place instead of reopened. The entry enqueued here is
        // dequeued right after, so this path leaves the queue length unchanged.
        if(IsActive)
        {
            queuedRewards.Enqueue(() => ShowReward(value, amount, icon));
            UpdateReward(value, amount, icon);
            queuedRewards.Dequeue();
            return;
        }

        valueText = value.ToString();

        endValue = value + amount;
        endValueText = endValue.ToString();

        amountLabel.text = valueText;

        iconImage.sprite = icon;

        Init();

        // Each reward restarts the 1.5 second countdown that Update uses to close the panel.
        closeTime = 1.5f;

        amountLabel.text = endValueText;
        // Completing the punch at once snaps it straight to its end state.
        amountLabel.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.3f, 10, 1).Complete();

        AudioManager.PlayAudioWithKey("multiplier_coins");
    }

    private void UpdateReward(int value, int amount, Sprite icon)
    {
        valueText = value.ToString();

        endValue = value + amount;
        endValueText = endValue.ToString();

        amountLabel.text = valueText;

        iconImage.sprite = icon;

        amountLabel.text = endValueText;
        // Completing earlier tweens first keeps a running punch from stacking with the new one.
        amountLabel.rectTransform.DOComplete();
        amountLabel.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.3f, 10, 1);

        closeTime = 1.5f;
    }

    private void Update()
    {
        if (IsActive)
        {
            closeTime -= Time.deltaTime;
        }

        // Clamping to zero stops later frames from calling Finish again.
        if (closeTime < 0)
        {
            closeTime = 0;

            if (IsActive)
            {
                stateActive = false;
                Finish();
            }
        }
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Finish()
    {
        base.Finish();

        if (queuedRewards.Count > 0)
        {
            System.Action action = queuedRewards.Dequeue();
            action();
        }
    }

    protected override void Show()
    {
        base.Show();

        amountLabel.DOComplete();

        // Killing tweens first stops an unfinished slide-out from fighting the new slide-in from x
        // 400.
        Rect.DOKill();
        Rect.DOAnchorPosX(400, 0);
        Rect.DOAnchorPosX(0, 0.7f).SetEase(Ease.InOutExpo);
    }

    /// <summary>
    /// A panel still flagged active is shown again instead of hidden. Otherwise it slides out, and
    /// base.Hide runs only when the slide ends.
    /// </summary>
    protected override void Hide()
    {
        if(IsActive)
        {
            Show();
            return;
        }

        Rect.DOAnchorPosX(400, 0.5f).OnComplete(()=>base.Hide());
        amountLabel.rectTransform.localScale = Vector3.one;
    }
}
