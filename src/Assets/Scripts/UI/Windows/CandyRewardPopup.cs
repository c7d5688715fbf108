/*
 * Shows an end-of-round reward popup with a candy count, an experience bar that fills one point
 * per frame, any level-up reward it earns, and looping fireworks. SetCandyPopup clears the
 * previous reward objects and tweens, sets up the bar through DisplayCurrentExperience, then fills
 * in the texts through SetGenericPopup. About one second later the display flag is set, and Update
 * then moves the pending points into StatisticsManager's total experience frame by frame. Each
 * level change found along the way calls ShowReward, which looks up the reward in LevelRewards and
 * lets AddReward grant it and spawn its visual. Show starts the fireworks, and MainButton_OnClick
 * or OnDisable stops them.
 */
using System;
using System.Collections.Generic;
using System.Security;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

public class CandyRewardPopup : PanelPopup
{
    [SerializeField] TextMeshProUGUI candyText;


    [SerializeField] Transform infoTransform;
    [SerializeField] Transform buttonTransform;
    [SerializeField] ParticleSystem[] fireworks;


    [SerializeField] TextMeshProUGUI LevelLabel;
    [SerializeField] UnityEngine.UI.Slider experienceSlider;
    [SerializeField] TextMeshProUGUI expAmount; //pop up de xp
    int currentExperience;
    int levelExperience;
    int beforeApplyExp;
    float lerp;
    /// <summary>
    /// Set one second after DisplayCurrentExperience starts and cleared when points run out or on
    /// disable; while it is true, Update advances the bar each frame.
    /// </summary>
    bool display;
    int xPoints;
    int experienceReward;
    /// <summary>
    /// Experience still waiting to be added, counted down by one each frame in
    /// UpdateCurrentExperience.
    /// </summary>
    int points;
    /// <summary>
    /// Last level seen, compared each frame with the level derived from total experience to detect
    /// a level-up.
    /// </summary>
    int currentLevel;

    [SerializeField] Transform beforeRewardTransform;
    [SerializeField] Transform afterRewardTransform;
    [SerializeField] Transform objectAfterReward;
    [SerializeField] AnimationCurve curve;
    [SerializeField] GameObject coinRreward;

    ShopItemCharacter originalShopItemCharacter;
    /// <summary>
    /// Instance spawned under afterRewardTransform for a token reward; MainButton_OnClick reads its
    /// tokens to decide whether the character is now complete.
    /// </summary>
    ShopItemCharacter shopItemCharacter;
    /// <summary>
    /// Visual spawned by AddReward, destroyed when SetCandyPopup prepares the popup again.
    /// </summary>
    GameObject reward;
    [SerializeField] TextMeshProUGUI rewardAmountlabel;
    [SerializeField] protected Button disabledButton;
    [SerializeField] protected Button mainButton;
    [SerializeField] TextMeshProUGUI titleText;
    [SerializeField] TextMeshProUGUI descText;
    [SerializeField] TextMeshProUGUI buttonText;
    [SerializeField] GameObject interactableElements;
    [SerializeField] GameObject waitElements;
    Action mainCallback;
    Vector3 rotationDirection = new Vector3(0, 360, 0);

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);
        // Adds the click handler after the base setup, once for each call to Initialize.
        mainButton.onClick.AddListener(MainButton_OnClick);
    }

    public void SetCandyPopup(int candyReward, string titleKey, string titleDesc,
        string titleButton = "ui.screen.roulette.accept", Action buttonCallback = null)
    {
        // disabledButton stays active until UpdateCurrentExperience has used up all points.
        disabledButton.gameObject.SetActive(true);
        rewardAmountlabel.text = String.Empty;
        if (shopItemCharacter != null)
        {
            Destroy(shopItemCharacter.gameObject);
        }

        if (reward != null)
        {
            Destroy((reward.gameObject));
        }

        // Completing running tweens first snaps label and transforms to their end state before the
        // new values are set.
        expAmount.DOComplete();
        beforeRewardTransform.DOComplete();
        afterRewardTransform.DOComplete();
        candyText.text = candyReward.ToString();
        LevelLabel.text = string.Format(LocalisationManager.LocalizedStringOrSource("ui.popup.level"),
            MissionManager.Instance.currentLevel);
        // Taken before any points are added, so the first level change during counting is
        // detected.
        currentLevel = StatisticsManager.Instance.CurrentLevelFromTotalExperience;
        DisplayCurrentExperience();
        SetGenericPopup(titleKey, titleDesc, titleButton, buttonCallback);
    }

    public void MainButton_OnClick()
    {
        Hide();
        mainCallback?.Invoke();
        CancelInvoke("RandomExplosion");
        if (shopItemCharacter != null)
        {
            // Cost minus tokens equal to zero means the tokens just granted complete the
            // character, so the new character popup opens.
            if (OnlineSettingsManager.Settings.GetCharacterCost(shopItemCharacter.ID) -
                shopItemCharacter.CharacterTokens == 0)
            {
                UIManager.Instance.OpenModal<NewCharacterPopUp>().NewCharacterInfo(shopItemCharacter.CharacterType, null);
            }
        }
    }

    public void SetGenericPopup(string titleKey, string titleDesc,
        string titleButton = "ui.screen.roulette.accept", Action buttonCallback = null)
    {
        if (interactableElements != null)
        {
            interactableElements.SetActive(true);
            waitElements.SetActive(false);
        }

        // Cancels a hide in progress, so the popup stays up with the new texts.
        if (isHiding)

        {
            CancelHide();
        }

        titleText.text = LocalisationManager.LocalizedStringOrSource(titleKey);
        descText.text = LocalisationManager.LocalizedStringOrSource(titleDesc);
        buttonText.text = LocalisationManager.LocalizedStringOrSource(titleButton);
        // Replaces any earlier callback; passing null leaves the main button with no extra action.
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

        // The wait state clears the callback, so a later click only hides the popup.
        mainCallback = null;
        titleText.text = LocalisationManager.LocalizedStringOrSource(titleKey);
    }


    protected override void Show()
    {
        // The repeat interval is picked once per Show, e.g. 0.9 s, and kept until CancelInvoke
        // stops it.
        InvokeRepeating("RandomExplosion", 0f, UnityEngine.Random.Range(0.5f, 1.5f));
        infoTransform.localScale = Vector3.zero;
        buttonTransform.localScale = Vector3.zero;
        base.Show();
        // The info panel grows only after movementDuration, and the button grows only when the
        // info tween completes, so they appear one after the other.
        Scheduler.Instance.CallMethodWithDelay(this, () =>
        {
            infoTransform.DOScale(1, movementDuration).OnComplete(() => { buttonTransform.DOScale(1, movementDuration); }
            );
        }, movementDuration);
    }

    void Update()
    {
        if (display == true)
        {
            UpdateCurrentExperience();
        }
    }

    void OnDisable()
    {
        StatisticsManager.Instance.IsPopUpActive = 0;
        display = false;
        CancelInvoke("RandomExplosion");
    }

    void DisplayCurrentExperience()
    {
        // Bar size is 36 plus the square of the current level, e.g. level 3 gives 36 + 9 = 45.
        levelExperience = 36 + StatisticsManager.Instance.CurrentLevelFromTotalExperience *
                          StatisticsManager.Instance.CurrentLevelFromTotalExperience;
        experienceSlider.maxValue = levelExperience;
        experienceSlider.value = levelExperience + StatisticsManager.Instance.CurrentLevelExperience;
        LevelLabel.text = String.Format(LocalisationManager.LocalizedStringOrSource("ui.popup.level"),
            StatisticsManager.Instance.CurrentLevelFromTotalExperience);
        StatisticsManager.Instance.Level = StatisticsManager.Instance.CurrentLevelFromTotalExperience;
        // The pending points come from MissionManager and are shown as "+ N XP" while the label
        // moves and fades in.
        points = MissionManager.Instance.expAmount;
        expAmount.text = "+ " + points + " XP";
        expAmount.transform.DOLocalMove(new Vector3(50, 10, 0), 1.5f, false);
        expAmount.DOFade(0.7f, 0.5f).SetEase(Ease.InOutBack);
        // Counting starts only after this one-second delay, as the XP label begins to fade out.
        Scheduler.Instance.CallMethodWithDelay(this, () =>
        {
            expAmount.DOFade(0, 1).SetEase(Ease.InOutBack);
            display = true;
        }, 1.0f);
    }

     void UpdateCurrentExperience()
     {
        if (points > 0)
        {
            // One point per frame, so 30 points take 30 frames; the level and bar size are derived
            // again from total experience after each step.
            StatisticsManager.Instance.TotalExperience += 1;
            points -= 1;
            levelExperience = 36 + StatisticsManager.Instance.CurrentLevelFromTotalExperience *
                              StatisticsManager.Instance.CurrentLevelFromTotalExperience;
            experienceSlider.maxValue = levelExperience;
            experienceSlider.value = levelExperience + StatisticsManager.Instance.CurrentLevelExperience;
            if (currentLevel != StatisticsManager.Instance.CurrentLevelFromTotalExperience)
            {
                currentLevel = StatisticsManager.Instance.CurrentLevelFromTotalExperience;
                // Each level-up schedules its label update and reward 0.5 s later.
                Scheduler.Instance.CallMethodWithDelay(this, () =>
                {
                    LevelLabel.text = String.Format(
                        LocalisationManager.LocalizedStringOrSource("ui.popup.level"),
                        StatisticsManager.Instance.CurrentLevelFromTotalExperience);
                    LevelLabel.transform.DOPunchScale(new Vector3(1.25f, 1.25f, 1.25f), 1, 10, 0.5f);
                    beforeRewardTransform.DOScale(Vector3.zero, 0.5f);
                    // Levels above 25 all use the reward for level 26.
                    if (currentLevel <= 25)
                    {
                        ShowReward(currentLevel);
                    }
                    else
                    {
                        ShowReward(26);
                    }
                }, 0.5f);
            }
        }
        else
        {
            // With no points left, counting stops and disabledButton is hidden 0.2 s later.
            display = false;
            Scheduler.Instance.CallMethodWithDelay(this, () => { disabledButton.gameObject.SetActive(false); }, 0.2f);
        }
    }


    void RandomExplosion()
    {
        AudioManager.PlayAudioWithKey("high_score");
        // Integer Random.Range excludes the upper bound, so only fireworks[0] or [1] is used, PosX
        // gets a whole number from -3 to 2 and PosY one from 95 to 104.
        int randomExplosion = UnityEngine.Random.Range(0, 2);
        float PosX = UnityEngine.Random.Range(-3, 3);
        float PosY = UnityEngine.Random.Range(95, 105);
        Vector3 position = new Vector3(PosX, PosY);
        ParticleSystem explosion = Instantiate(fireworks[randomExplosion], position, Quaternion.identity);
        explosion.Play();
        // Each explosion is destroyed two seconds after it spawns.
        Scheduler.Instance.CallMethodWithDelay(this, () => { Destroy(explosion.gameObject); }, 2);
    }

    void ShowReward(int level)
    {
        // LevelRewards is indexed from level 2: level 2 reads entry 0 and the capped level 26
        // reads entry 24.
        KeyValuePair<LevelReward, int> levelReward = OnlineSettingsManager.Settings.LevelRewards[level - 2];
        rewardAmountlabel.text = " X " + levelReward.Value;
        AddReward(levelReward.Key, levelReward.Value);
    }

    public void AddReward(LevelReward type, int qtty)
    {
        switch (type)
        {
            case LevelReward.Token:
            {
                // When the count of bought characters equals the count of available ones, the
                // token reward becomes a flat 5 coins and qtty is ignored.
                if (ShopManager.Instance.AvailableCharacters.Count == ShopManager.Instance.BoughtCharacters.Count)
                {
                    StatisticsManager.Instance.Coins += 5;
                    reward = Instantiate(coinRreward, objectAfterReward);
                    reward.transform.localScale = new Vector3(70, 70, 70);
                    reward.transform.localPosition = new Vector3(0, 15, -100);
                }
                else
                {
                    GetRandomCharacterReward(qtty);
                }
            }
                break;
            case LevelReward.headstart:
                StatisticsManager.Instance.Headstarts += qtty;
                reward = Instantiate(RouletteManager.Instance.GetPrefabByName(RouletteManager.ROULETTE_MANAGER_HEADSTART_NAME),
                    objectAfterReward);
                break;
            case LevelReward.Candy:
                // Candy rewards add qtty coins and show the same coin visual as the token
                // fallback.
                StatisticsManager.Instance.Coins += qtty;
                reward = Instantiate(coinRreward, objectAfterReward);
                reward.transform.localScale = new Vector3(70, 70, 70);
                reward.transform.localPosition = new Vector3(0, 15, -100);
                break;
            case LevelReward.Lives:
                StatisticsManager.Instance.ReviveTokens += qtty;
                reward = Instantiate(RouletteManager.Instance.GetPrefabByName(RouletteManager.ROULETTE_MANAGER_REVIVE_NAME),
                    objectAfterReward);
                break;
        }
    }

    void GetRandomCharacterReward(int amount)
    {
        originalShopItemCharacter = GetRandomCharacterLocked();
        shopItemCharacter = Instantiate(originalShopItemCharacter, afterRewardTransform);
        if (shopItemCharacter == null)
        {
            return;
        }

        // The skin is moved back to the origin of its parent and the spawned particle systems are
        // turned off, so only the character shows in the reward slot.
        var character = shopItemCharacter.transform.GetComponentInChildren<SkinComponent>().transform;
        character.localPosition = new Vector3(0, 0, 0);
        afterRewardTransform.DOScale(new Vector3(.7f, .7f, .7f), movementDuration);
        var particles = shopItemCharacter.GetComponentsInChildren<ParticleSystem>();
        foreach (var t in particles)
        {
            t.gameObject.SetActive(false);
        }

        // The tokens go to the spawned instance, which MainButton_OnClick later checks against the
        // character cost.
        shopItemCharacter.AddTokens(amount);
    }

    ShopItemCharacter GetRandomCharacterLocked()
    {
        var availableCharacters = ShopManager.Instance.AvailableCharacters;
        var charactersLocked = new List<ShopItemCharacter>();
        for (int i = 0; i < availableCharacters.Count; i++)
        {
            var character = availableCharacters[i];

            // Only characters whose Availible flag is false can be picked.
            if (!character.Availible)
            {
                charactersLocked.Add(character);
            }
        }

        // Integer Random.Range excludes Count, so every pick is a valid index when at least one
        // locked character exists.
        return (charactersLocked[UnityEngine.Random.Range(0, charactersLocked.Count)]);
    }
}
