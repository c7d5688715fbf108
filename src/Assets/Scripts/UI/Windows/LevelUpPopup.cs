/*
 * Shows the level-up reward popup. Initialize wires the button, caches the ResultPanel and takes a
 * snapshot of the level multiplier, and Init fills the localized labels for the current level.
 * Show picks the reward for the current level into type and qtty, shows the multiplier badge only
 * if the multiplier changed, and starts sparkles and repeating random fireworks. Pressing the
 * button (or Escape) stops the fireworks and may unlock roulette or the free gift through
 * ProposalManager. It then grants the stored reward and hides. Update blinks a background image
 * about four times a second.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Random = UnityEngine.Random;

public class LevelUpPopup : PanelPopup
{
    [SerializeField] protected Button mainButton;
    [SerializeField] TextMeshProUGUI titleText;
    [SerializeField] TextMeshProUGUI buttonText;
    [SerializeField] TextMeshProUGUI rewardLabel;
    [SerializeField] TextMeshProUGUI reachedLabel;
    [SerializeField] TextMeshProUGUI levelLabel;
    [SerializeField] TextMeshProUGUI multiplierLabel;
    [SerializeField] TextMeshProUGUI tokenLabel;
    [SerializeField] TextMeshProUGUI multiplierValuelabel;
    [SerializeField] Image rewardImage;
    [SerializeField] ParticleSystem sparkle;
    [SerializeField] ParticleSystem[] fireWorks; 
    [SerializeField] List<Sprite> rewardImagelist = new List<Sprite>();
    [SerializeField] Image rewardImageOposite;
    [SerializeField] RectTransform multiplierImageTransform;

    private System.Action mainCallback;
    private ResultPanel rPanel;

    private ShopItemCharacter originalShopItemCharacter;

    private float timeCount;
    /// <summary>
    /// Multiplier seen at the last Show; compared there to decide whether the badge appears.
    /// </summary>
    private float currentMultiplierValue;
    /// <summary>
    /// type and qtty are set in ShowReward and only granted when the main button is pressed.
    /// </summary>
    LevelReward type;
    int qtty;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);
        mainButton.onClick.AddListener(MainButton_OnClick);
        rPanel = UIManager.Instance.GetMenu<ResultPanel>();
        currentMultiplierValue = StatisticsManager.Instance.LevelMultiplier;
    }

    public override void Init()
    {
        base.Init();
        titleText.text = LocalisationManager.Instance.GetTextByKey("ui.popup.levelup.levelup");
        rewardLabel.text = LocalisationManager.Instance.GetTextByKey("ui.popup.levelup.reward");
        reachedLabel.text = LocalisationManager.Instance.GetTextByKey("ui.popup.levelup.levelreached");
        multiplierLabel.text = LocalisationManager.Instance.GetTextByKey("ui.popup.levelup.multiplier");
        levelLabel.text = LocalisationManager.Instance.GetTextByKey("ui.popup.levelup.level") + " " + StatisticsManager.Instance.Level;
        multiplierValuelabel.text = "x"+StatisticsManager.Instance.LevelMultiplier;
    }

    protected override void Show()
    {
        base.Show();
        float tempMultiplier = StatisticsManager.Instance.LevelMultiplier;

        // The snapshot is updated, so the badge appears once per change of multiplier.
        if(currentMultiplierValue != tempMultiplier){
            multiplierImageTransform.gameObject.SetActive(true);
            currentMultiplierValue = tempMultiplier;
        }else{
            multiplierImageTransform.gameObject.SetActive(false);
        }
        

        sparkle.Play();
        // The repeat interval is drawn once per Show, between 0.5 and 2.5 seconds, and cancelled
        // in MainButton_OnClick.
        InvokeRepeating("RandomExplosion",0f,Random.Range(0.5f,2.5f));

        ShowReward(StatisticsManager.Instance.Level);

        rPanel.secureScreen.gameObject.SetActive(false);
    }

    void Update()
    {
        timeCount += Time.deltaTime;
        // Resetting to 0 drops any overshoot past 0.25 s, so the blink rate is slightly under four
        // per second.
        if(timeCount > 0.25){          
            bgRotateEffect();
            timeCount = 0;
        }

        // The isHiding check keeps Escape from triggering the button again while the popup is
        // closing.
        if (Input.GetKeyDown(KeyCode.Escape) && !isHiding)
        {
            MainButton_OnClick();
        }
    }

    public virtual void MainButton_OnClick()
    {
        CancelInvoke("RandomExplosion");

        // The first press with roulette unavailable enables it, marks it as first time and shows
        // the proposal on the result panel.
        if(!ProposalManager.Instance.IsRouletteAvailable)
        {
            ProposalManager.Instance.IsRouletteAvailable = true;
            ProposalManager.Instance.IsRouletteFirstTime = true;
            rPanel.ShowProposalResult();
            rPanel.fakeBottom.SetActive(false);
        }

        // At level 3 the free gift is activated once, guarded by ISFreeGiftFirstTime.
        if(StatisticsManager.Instance.Level == 3 && !ProposalManager.Instance.ISFreeGiftFirstTime){
            ProposalManager.Instance.ISFreeGiftFirstTime = true;
            ProposalManager.Instance.ActiveFreeGiftEffects = true;
            rPanel.ShowProposalResult();
            rPanel.fakeMiddle.SetActive(false);
        }

        // The reward is granted only here, after any proposal changes, then the popup hides.
        AddReward(type, qtty);
        Hide();
    }

    private void ShowReward(int level)
    {

        // Rewards are indexed by level minus 2, so level 2 uses entry 0 and level 5 entry 3; the
        // level must be at least 2.
        type = OnlineSettingsManager.Settings.LevelRewards[level-2].Key;
        qtty = OnlineSettingsManager.Settings.LevelRewards[level-2].Value;
        if (type == LevelReward.Token && ShopManager.Instance.UnlockedCharacters.Count == ShopManager.Instance.AvailableCharacters.Count)
        {
            // no locked character left for the token: 5 candies, as CandyRewardPopup gives
            type = LevelReward.Candy;
            qtty = 5;
        }
        
        // Plural form appends "S" to the upper-cased enum name, e.g. qtty 2 of headstart shows "2
        // HEADSTARTS"; qtty 1 shows no S.
        if(qtty > 1){
            tokenLabel.text = qtty.ToString() + " " + type.ToString().ToUpper()+"S";
            ChooseReward(type, qtty);
        }
        else{
            tokenLabel.text = qtty.ToString() + " " + type.ToString().ToUpper();
            ChooseReward(type, qtty);
        }
    }

    public void ChooseReward(LevelReward type, int qtty)
    {
        // Sprite slots: Lives 0, headstart 1, Candy 2; Token shows the random locked character
        // picked here, which AddReward later credits.
        switch(type)
        {
            case LevelReward.Token:
                GetRandomCharacterReward();
                rewardImage.sprite = originalShopItemCharacter.CharacterImage;
                break;
            case LevelReward.headstart:
                rewardImage.sprite = rewardImagelist[1];
                break;
            case LevelReward.Candy:
                rewardImage.sprite = rewardImagelist[2];
                break;
            case LevelReward.Lives:
                rewardImage.sprite = rewardImagelist[0];
                break;
        }

    }


    //consume is here!!!
    private void AddReward(LevelReward type, int qtty)
    {
        switch(type)
        {
            // Tokens go to the character chosen in ChooseReward, so ChooseReward must have run
            // first.
            case LevelReward.Token:
                originalShopItemCharacter.AddTokens(qtty);
                break;
            case LevelReward.headstart:
                StatisticsManager.Instance.Headstarts += qtty;
                // The result panel's headstart label is refreshed because it shows this count.
                rPanel.UpdateHeadstartLabel(StatisticsManager.Instance.Headstarts);
                break;
            case LevelReward.Candy:
                StatisticsManager.Instance.Coins += qtty;
                break;
            case LevelReward.Lives:
                StatisticsManager.Instance.ReviveTokens += qtty;
                break;
        }
    }

    private void GetRandomCharacterReward()
    {
        originalShopItemCharacter = GetRandomCharacterLocked();
    }

    private ShopItemCharacter GetRandomCharacterLocked()
    {
        var availibleCharacters = ShopManager.Instance.AvailableCharacters;
        var rewardCharacters = new List<ShopItemCharacter>();

        // Collects every character whose Availible flag is false.
        for (var i = 0; i < availibleCharacters.Count; i++)
        {
            var shopItemCharacter = availibleCharacters[i];
            if (!shopItemCharacter.Availible)
            {
                rewardCharacters.Add(shopItemCharacter);
            }
        }

        // The int overload excludes the upper bound, so each index 0..Count-1 can be chosen.
        return rewardCharacters[Random.Range(0, rewardCharacters.Count)];
    }

    private void RandomExplosion()
    {
        AudioManager.PlayAudioWithKey("high_score");

        ParticleSystem tempPs = fireWorks[Random.Range(0,fireWorks.Length)];
        // The int overloads give whole numbers: x in -3..2 and y in 95..104.
        float randomX = Random.Range(-3,3);
        float randomY = Random.Range(95,105);

        Vector3 newPosition = new Vector3(randomX, randomY, 0);


        ParticleSystem clone =  (Instantiate(
            tempPs,
            newPosition,
            Quaternion.identity));

        clone.Play();
        // Each firework clone is destroyed 2 seconds later through the Scheduler.
        Scheduler.Instance.CallMethodWithDelay(
            this,
            () => 
            {
                Destroy(clone.gameObject);
            },
            2f);
    }

    private void bgRotateEffect()
    {
        rewardImageOposite.enabled = rewardImageOposite.enabled ? false:true;        
    }

}
