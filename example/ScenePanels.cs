using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Scene;
using Object = UnityEngine.Object;

/// <summary>
/// The content of the panel prefabs that the generic placeholders cannot know: the rows and lists the
/// panels index, the children they reach by path, the sub-screens their code switches on and off,
/// the static texts the prefabs hold and the buttons Unity's inspector wires to public handlers.
/// Blank objects stand in for the art. Runs after Scene.BuildCanvas made one prefab per panel;
/// Placeholders.Fill fills whatever is left.
/// </summary>
public static class ScenePanels
{
    private static GameObject holder;
    private static JObject strings;

    public static void Build(GameObject panels)
    {
        holder = Scene.Child(Scene.Prefabs, "PanelParts");
        holder.AddComponent<RectTransform>();
        foreach (PanelBase panel in panels.GetComponentsInChildren<PanelBase>(true))
        {
            MethodInfo build = typeof(ScenePanels).GetMethod("Build", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { panel.GetType() }, null);
            build?.Invoke(null, new object[] { panel });
        }
        RouletteModels();
        Proposals();
    }

    #region Panels

    private static void Build(StartPanel p)
    {
        Set(p, "TapToFlyLabel", Label(p.gameObject, "TapToFlyLabel"));
        p.GetComponentInChildren<TextMeshProUGUI>(true).text = Text("ui.screen.taptostart.taptostart");
    }

    /// <summary>The score and the level display show and hide with their holders.</summary>
    private static void Build(DistancePanel p)
    {
        GameObject score = Scene.Child(p.gameObject, "scoreTransform");
        GameObject level = Scene.Child(p.gameObject, "LevelDisplayTransform");
        Set(p, "scoreTransform", score.transform);
        Set(p, "LevelDisplayTransform", level.transform);
        Set(p, "distanceLabel", Label(score, "distanceLabel"));
        Set(p, "levelLabel", Label(level, "levelLabel"));
        // the flying "+N" of a fruit: one hidden label object serves the three fields
        TextMeshProUGUI points = Label(p.gameObject, "scorePointsLabel");
        points.gameObject.SetActive(false);
        Set(p, "scorePointsLabel", points);
        Set(p, "scorePointsLabelTransform", points.transform);
        Set(p, "scorePointsLabelGameObject", points.gameObject);
    }

    private static void Build(CoinsPanel p)
    {
        Btn(p, "coinButton");
    }

    private static void Build(ResultPanel p)
    {
        GameObject buttons = Add<RectTransform>(p, "Buttons").gameObject;
        Btn(p, "StartPanelButton", null, buttons);
        Btn(p, "PlayButton", null, buttons);
        Button headstart = Btn(p, "HeadstartButton", null, buttons);
        Add<TextMeshProUGUI>(p, "headstartAmountLabel", Add<GameObject>(p, "HeadstartAmount", headstart.gameObject));
        Add<Image>(p, "shareLink").gameObject.AddComponent<Button>();
        Set(p, "giftTextures", Enumerable.Range(0, 3).Select(i => (Texture)new Texture2D(2, 2) { name = "gift" + i }).ToArray());
        Add<Transform>(p, "GiftTransform").gameObject.SetActive(false);
        Add<Image>(p, "secureScreen").gameObject.SetActive(false);
        Add<TextMeshProUGUI>(p, "newMissionlabel").gameObject.SetActive(false);

        GameObject rows = Add<RectTransform>(p, "content").gameObject;
        List<Proposal> proposals = new List<Proposal>();
        foreach (ProposalMenuType type in Enum.GetValues(typeof(ProposalMenuType)).Cast<ProposalMenuType>().Where(t => t != ProposalMenuType.None))
        {
            Proposal proposal = Scene.Child(rows, type.ToString()).AddComponent<Proposal>();
            Scene.Set(proposal, "type", type);
            Scene.Set(proposal, "button", Button(proposal.gameObject, type + "Button"));
            Scene.Set(proposal, "label", Label(proposal.gameObject, type + "Label"));
            Button close = Button(proposal.gameObject, type + "Close");   // only the character offers can be turned down
            close.gameObject.SetActive(type == ProposalMenuType.TryForFree || type == ProposalMenuType.BuyTriedCharacter);
            Scene.Set(proposal, "closeButton", close);
            proposals.Add(proposal);
        }
        Set(p, "proposals", proposals);
        GameObject Row(ProposalMenuType type) => proposals.First(r => r.Type == type).gameObject;

        Wire(Row(ProposalMenuType.RouletteSpin).GetComponent<Proposal>().Button, p, nameof(ResultPanel.Roulette_OnClick));
        Wire(Row(ProposalMenuType.FreeGift).GetComponent<Proposal>().Button, p, nameof(ResultPanel.FreeGift_OnClick));

        GameObject mission = Row(ProposalMenuType.MissionProgress);
        Add<RectTransform>(p, "Missionlabel", mission);
        GameObject skip = Add<GameObject>(p, "SkipButton", mission);
        Btn(p, "SkipMissionButton", null, skip);
        Add<TextMeshProUGUI>(p, "CostSkipLabel", skip);
        Add<TextMeshProUGUI>(p, "missionCompletedlabel", Row(ProposalMenuType.MissionClaim)).gameObject.SetActive(false);

        GameObject roulette = Row(ProposalMenuType.RouletteSpin);
        Add<TextMeshProUGUI>(p, "Spintext", roulette);
        GameObject cost = Add<GameObject>(p, "rouletteCostObject", roulette);
        Add<TextMeshProUGUI>(p, "CostRouletteLabel", cost);
        Add<Image>(p, "CandyCostImage", cost);
        Add<GameObject>(p, "videoWatchObject", cost);

        Add<TextMeshProUGUI>(p, "freelabel", Row(ProposalMenuType.FreeGift)).text = "FREE GIFT!";
        Add<TextMeshProUGUI>(p, "tryForFreeLabel", Row(ProposalMenuType.TryForFree));
        Add<RectTransform>(p, "TryCharacterHolder", Row(ProposalMenuType.TryForFree));
        Add<TextMeshProUGUI>(p, "characterPricelabel", Row(ProposalMenuType.BuyTriedCharacter));
        Add<RectTransform>(p, "BuyCharacterHolder", Row(ProposalMenuType.BuyTriedCharacter));
        Add<TextMeshProUGUI>(p, "FacebookproposalLabel", Row(ProposalMenuType.FaceBook)).text = Text("ui.popup.facebook.subtitle");
        StaticLabel(Row(ProposalMenuType.FreeGiftTimer), "FreeGiftTitle", "ui.screen.result.proposal.freegifttimer");
        StaticLabel(Row(ProposalMenuType.MissionNextTimer), "NextMissionTitle", "ui.screen.result.proposal.nextmission");
        StaticLabel(Row(ProposalMenuType.AdToCoins), "AdToCoinsTitle", "ui.screen.result.proposal.adtocoins");
    }

    private static void Build(CharacterPanel p)
    {
        GameObject unlocked = Add<GameObject>(p, "unlockedView");
        Btn(p, "Select", null, unlocked);
        Btn(p, "shareButton", nameof(CharacterPanel.ShareOnClick), unlocked);
        GameObject locked = Add<GameObject>(p, "lockedView");
        Add<TextMeshProUGUI>(p, "TokenLabel", locked);
        Add<TextMeshProUGUI>(p, "LockedDescription", locked);
        Add<Image>(p, "characterImage", locked);
        GameObject facebook = Add<GameObject>(p, "faceBook");
        facebook.AddComponent<Image>();
        Wire(facebook.AddComponent<Button>(), p, nameof(CharacterPanel.OpenFaceBookPopUpOnClick));
        Add<GameObject>(p, "loadingPlane").SetActive(false);
    }

    private static void Build(CoinShopPanel p)
    {
        Btn(p, "adToCoins", null, Add<RectTransform>(p, "freeCoins").gameObject);
        Btn(p, "back", null, Add<RectTransform>(p, "backButton").gameObject);
        string[] rows = { "top", "middle", "bottom" };
        string[] buttons = { "fewCoins", "coinsBucket", "coinsBox" };
        TextMeshProUGUI[] amounts = new TextMeshProUGUI[rows.Length];
        TextMeshProUGUI[] prices = new TextMeshProUGUI[rows.Length];
        for (int i = 0; i < rows.Length; i++)
        {
            GameObject row = Add<RectTransform>(p, rows[i]).gameObject;
            Btn(p, buttons[i], null, row);
            amounts[i] = Label(row, buttons[i] + "Amount");
            prices[i] = Label(row, buttons[i] + "Price");
        }
        Set(p, "CoinShopLabels", amounts);
        Set(p, "PriceLabels", prices);
        GameObject noAds = Add<RectTransform>(p, "noAds").gameObject;   // OnEnable destroys the no-ads button's parent once bought
        Btn(p, "noAdsBox", null, noAds);
        Add<TextMeshProUGUI>(p, "noAdsLabel", noAds);
        Add<TextMeshProUGUI>(p, "noAdsPriceLabel", noAds);
        Add<GameObject>(p, "waitScreen").SetActive(false);
        Add<GameObject>(p, "coinNeededtransform").SetActive(false);
    }

    private static void Build(RoulettePanelPopup p)
    {
        const int slots = 16, winner = 14;   // the reward sits at x = -2240, slot i at -160 i
        Transform wheel = Add<Transform>(p, "rouletteTransform");
        List<GUIRouletteSlot> list = new List<GUIRouletteSlot>();
        for (int i = 0; i < slots; i++)
        {
            GameObject cell = Scene.Child(wheel.gameObject, i == winner ? "RewardTransform" : "Cell" + i);
            GUIRouletteSlot slot = Scene.Child(cell, "Slot").AddComponent<GUIRouletteSlot>();
            Scene.Set(slot, "type", (RouletteRewardType)(i % 3));
            Scene.Set(slot, "isWinnerSlot", i == winner);
            Scene.Set(slot, "IconTransform", Scene.Child(slot.gameObject, "Icon").transform);
            Scene.Set(slot, "curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            Scene.Set(slot, "candy", Scene.Child(holder, "RouletteCandy"));
            list.Add(slot);
        }
        Set(p, "cachedSlots", list);
        Set(p, "RewardTransform", wheel.Find("RewardTransform"));
        Set(p, "tracks", new[] { "new_fireworks_1", "new_fireworks_2" });
        Set(p, "startSpinDelay", 0.3f);
        Set(p, "getRewardtDelay", 0.3f);
        Set(p, "startAddCoinsDelay", 0.5f);
        Add<TextMeshProUGUI>(p, "spinCost", Add<GameObject>(p, "SpinningObject"));
        GameObject reward = Add<GameObject>(p, "RewardObject");
        Add<TextMeshProUGUI>(p, "charAmountTokens", reward);
        Add<TextMeshProUGUI>(p, "tokensLeftLabel", reward);
        Add<TextMeshProUGUI>(p, "toUnlockLabel", reward);
        Set(p, "okRewardButton", Wired(reward, "okRewardButton", p, nameof(RoulettePanelPopup.CloseButton_OnClick)).gameObject);
        Set(p, "spinAgainButton", Wired(reward, "spinAgainButton", p, nameof(RoulettePanelPopup.ReSpinButton_OnClick)).gameObject);
        Set(p, "watchandSpinButton", Wired(reward, "watchandSpinButton", p, nameof(RoulettePanelPopup.VideoWatchOnClick)).gameObject);
        GameObject noSpin = Add<GameObject>(p, "RewardObjectNoSpin");
        Add<TextMeshProUGUI>(p, "charAmountTokensNoSpin", noSpin);
        Wired(noSpin, "okNoSpinButton", p, nameof(RoulettePanelPopup.OkButtonNoSpin_OnClick));
        GameObject candies = Add<GameObject>(p, "RewardCandies");
        Add<TextMeshProUGUI>(p, "charAmountCandies", candies);
        Add<TextMeshProUGUI>(p, "rouletteCostLabelCandy", candies);
        Wired(candies, "okCandiesButton", p, nameof(RoulettePanelPopup.CloseButton_OnClick));
        Wired(candies, "spinAgainCandiesButton", p, nameof(RoulettePanelPopup.ReSpinButton_OnClick));
        foreach (GameObject screen in new[] { reward, noSpin, candies })
        {
            screen.SetActive(false);
        }
        Btn(p, "closeButton", nameof(RoulettePanelPopup.CloseButton_OnClick));
    }

    private static void Build(SaveMePanelPopup p)
    {
        Set(p, "timerTimeout", 5);
        Set(p, "revivetimerOut", 4);   // counts 3, 2, 1 at twice the speed
        GameObject popup = Add<GameObject>(p, "popUpPanel");
        StaticLabel(popup, "Title", "ui.popup.saveme.title");
        Add<Image>(p, "timerImage", Add<GameObject>(p, "clock", popup));
        Add<TextMeshProUGUI>(p, "reviveTokenLabel", Add<Transform>(p, "reviveTokensTransform", popup).gameObject);
        Button revive = Btn(p, "reviveButton", nameof(SaveMePanelPopup.ReviveTokenButton_OnClick), popup);
        Set(p, "reviveButtonTransform", revive.transform);
        Add<TextMeshProUGUI>(p, "priceLabel", revive.gameObject);
        Btn(p, "watchAndReviveButton", nameof(SaveMePanelPopup.WatchVideo_OnClick), popup);
        Btn(p, "closeButton", nameof(SaveMePanelPopup.CloseButton_OnClick), popup);
        Add<Transform>(p, "characterParent", popup);
        Add<TextMeshProUGUI>(p, "reviveCountDownlabel", Add<GameObject>(p, "countDownCanvas"));
    }

    private static void Build(HighscorePanelPopup p)
    {
        StaticLabel(p.gameObject, "Title", "ui.popup.highscore.title");
        Add<TextMeshProUGUI>(p, "highScoreLabel", Add<Transform>(p, "highScoreTransform").gameObject);
        Btn(p, "shareButton", null, Add<GameObject>(p, "shareGameObject"));
        Btn(p, "okButton", null, Add<GameObject>(p, "okGameObject"));
    }

    private static void Build(FreeGiftPanelPopup p)
    {
        Set(p, "nonSelectedCharacterScale", 80f);
        GameObject video = Add<GameObject>(p, "videoButtonObject");
        Wired(video, "VideoButton", p, nameof(FreeGiftPanelPopup.VideoButton_OnClick));
        Wired(video, "NoThanksButton", p, nameof(FreeGiftPanelPopup.CloseButton_OnClick));
        Wired(Add<GameObject>(p, "acceptObjects"), "AcceptButton", p, nameof(FreeGiftPanelPopup.CloseButton_OnClick));
        Wired(Add<GameObject>(p, "noVideoButtonObject"), "OkButton", p, nameof(FreeGiftPanelPopup.CloseButton_OnClick));
    }

    /// <summary>Also the popups derived from it (no ads, dev info): Build picks the closest parameter type.</summary>
    private static void Build(GenericPanelPopup p)
    {
        GenericButtons(p);
    }

    private static void Build(FacebookPopUp p)
    {
        GenericButtons(p);
    }

    private static void Build(DailyChallangePopUp p)
    {
        GenericButtons(p);
        GameObject pickup = Scene.Child(holder, "DailyPickup", typeof(Image));
        Set(p, "prefabPickupElement", pickup);
        List<Condition.PropertyType> types = Enum.GetValues(typeof(Condition.PropertyType)).Cast<Condition.PropertyType>().Where(t => t != Condition.PropertyType.SpecificCharacter).ToList();
        p.propertyTypes = types;
        p.spritesEnabled = types.Select(t => Sprite(t + "On")).ToList();
        p.spritesDisabled = types.Select(t => Sprite(t + "Off")).ToList();
        Add<GameObject>(p, "completed").SetActive(false);
    }

    private static void Build(LeaderBoardPanel p)
    {
        // The player's own row when offline: FBManager makes it only with new bots, the inspector holds it otherwise.
        FBManager fb = Scene.Root.GetComponentInChildren<FBManager>(true);
        fb.myOfflineUser = fb.myOfflineUser ?? new FacebookUser(null, "ME", 0, null, true, -1, -1);
        Set(p, "playerData", Row("PlayerRow"));
        Set(p, "rivalsDataObject", Row("RivalRow"));
        Add<GameObject>(p, "opnenedChest").SetActive(false);
    }

    private static void Build(LevelUpPopup p)
    {
        Set(p, "fireWorks", new[] { Scene.Child(holder, "LevelUpFireworks", typeof(ParticleSystem)).GetComponent<ParticleSystem>() });
        Set(p, "rewardImagelist", new List<Sprite> { Sprite("LivesReward"), Sprite("HeadstartReward"), Sprite("CandyReward") });
        GameObject multiplier = Add<RectTransform>(p, "multiplierImageTransform").gameObject;
        Add<TextMeshProUGUI>(p, "multiplierLabel", multiplier);
        Add<TextMeshProUGUI>(p, "multiplierValuelabel", multiplier);
    }

    private static void Build(NewCharacterPopUp p)
    {
        Set(p, "nonSelectedCharacterScale", 160f);
        Set(p, "newCharacterHolder", Scene.Child(p.gameObject, "CharacterHolder").GetComponent<RectTransform>());
    }

    private static void Build(CandyRewardPopup p)
    {
        Set(p, "fireworks", Enumerable.Range(0, 2).Select(i => Scene.Child(holder, "CandyFireworks" + i, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray());
        Set(p, "curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
        Set(p, "coinRreward", Scene.Child(holder, "CandyRewardModel"));
        GenericButtons(p);
    }

    private static void Build(SpentTokensPanelPopup p)
    {
        Set(p, "icons", Enum.GetNames(typeof(SpentTokensPanelPopup.TokenType)).Select(Sprite).ToArray());
    }

    private static void Build(RewardPanel p)
    {
        Set(p, "tokens", new[] { Sprite("CoinToken"), Sprite("ReviveToken"), Sprite("HeadstartToken") });
    }

    private static void Build(PausePanel p)
    {
        GameObject gameplay = Add<GameObject>(p, "gameplayScreen");
        Set(p, "pauseTransform", Btn(p, "pauseButton", null, gameplay).GetComponent<RectTransform>());
        GameObject pause = Add<GameObject>(p, "pauseScreen");
        Btn(p, "unpauseBackground", null, pause);
        Add<Transform>(p, "unpauseTransform", pause);
        pause.SetActive(false);
    }

    #endregion

    #region Helpers

    /// <summary>The objects RouletteManager shows for a headstart and a revive token (slots, level-up and candy rewards).</summary>
    private static void RouletteModels()
    {
        RouletteManager roulette = Scene.Root.GetComponentInChildren<RouletteManager>(true);
        Scene.Set(roulette, "prefabsForRoulette", new[] { RouletteManager.ROULETTE_MANAGER_HEADSTART_NAME, RouletteManager.ROULETTE_MANAGER_REVIVE_NAME }.Select(n => Scene.Child(holder, n)).ToArray());
    }

    /// <summary>The result screen's try-for-free offer as the inspector sets it: offered in 30 % of the results from the third game on, at most every 10 minutes.</summary>
    private static void Proposals()
    {
        ProposalManager proposals = Scene.Root.GetComponentInChildren<ProposalManager>(true);
        Scene.Set(proposals, "tryCharacterProbability", 30f);
        Scene.Set(proposals, "minMatchesForTryForFree", 3);
        Scene.Set(proposals, "minutesBetweenTryForFree", 10);
    }

    /// <summary>A leaderboard row prefab: name, score and picture, with a picture for every character.</summary>
    private static GameObject Row(string name)
    {
        GameObject row = Scene.Child(holder, name, typeof(Image));
        FBFriendLeaderboardObject entry = row.AddComponent<FBFriendLeaderboardObject>();
        Scene.Set(entry, "nameLabel", Label(row, "Name"));
        Scene.Set(entry, "scoreLabel", Label(row, "Score"));
        Scene.Set(entry, "picture", Scene.Child(row, "Picture", typeof(Image)).GetComponent<Image>());
        entry.charPics = Enum.GetNames(typeof(CharacterType)).Select(Sprite).ToArray();
        return row;
    }

    /// <summary>The popup's buttons inside the interactable elements, which SetWaitPopup hides.</summary>
    private static void GenericButtons(Component p)
    {
        GameObject elements = Add<GameObject>(p, "interactableElements");
        Add<TextMeshProUGUI>(p, "buttonText", Btn(p, "mainButton", null, elements).gameObject);
        if (Has(p, "closeButton"))
        {
            Btn(p, "closeButton", null, elements);
        }
        if (Has(p, "waitElements"))
        {
            Add<GameObject>(p, "waitElements").SetActive(false);
        }
    }

    /// <summary>Creates the serialized field's object (a component on a new child named after the field, or the child itself) and sets the field.</summary>
    private static T Add<T>(Component owner, string field, GameObject parent = null) where T : Object
    {
        GameObject child = Scene.Child(parent ?? owner.gameObject, field);
        Object value = child;
        if (typeof(T) == typeof(RectTransform))
        {
            value = child.GetComponent<RectTransform>() ?? child.AddComponent<RectTransform>();
        }
        else if (typeof(T) == typeof(Transform))
        {
            value = child.transform;
        }
        else if (typeof(T) != typeof(GameObject))
        {
            value = child.AddComponent(typeof(T));
        }
        Scene.Set(owner, field, value);
        return (T)value;
    }

    /// <summary>A button field (with the image the code tweens), wired to a public handler of the owner when given.</summary>
    private static Button Btn(Component owner, string field, string handler = null, GameObject parent = null)
    {
        Button button = Button(parent ?? owner.gameObject, field);
        Scene.Set(owner, field, button);
        if (handler != null)
        {
            Wire(button, owner, handler);
        }
        return button;
    }

    private static Button Wired(GameObject parent, string name, Component target, string handler)
    {
        Button button = Button(parent, name);
        Wire(button, target, handler);
        return button;
    }

    private static Button Button(GameObject parent, string name)
    {
        return Scene.Child(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
    }

    private static TextMeshProUGUI Label(GameObject parent, string name)
    {
        return Scene.Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }

    /// <summary>A label whose text the prefab holds.</summary>
    private static void StaticLabel(GameObject parent, string name, string key)
    {
        Label(parent, name).text = Text(key);
    }

    /// <summary>The English text of the key from the strings file (the managers have not woken yet).</summary>
    private static string Text(string key)
    {
        strings = strings ?? JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", LocalisationManager.STRINGS_FILE)));
        return (string)strings[key] ?? key;
    }

    private static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    private static bool Has(Component owner, string field)
    {
        return Scene.Field(owner, field, false) != null;
    }

    /// <summary>Wires the button as Unity's inspector does: the call survives Instantiate, aimed at the copy's component.</summary>
    private static void Wire(Button button, Component target, string handler)
    {
        ButtonWire wire = button.gameObject.AddComponent<ButtonWire>();
        wire.target = target;
        wire.method = handler;
    }

    #endregion
}

/// <summary>
/// A persistent onClick call as Unity's inspector stores it: the target is a reference (so an
/// instantiated panel calls its own copy) and the public method is named.
/// </summary>
public class ButtonWire : MonoBehaviour
{
    public Component target;
    public string method;

    private void Awake()
    {
        MethodInfo call = target.GetType().GetMethod(method, Type.EmptyTypes);
        GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, call));
    }
}
