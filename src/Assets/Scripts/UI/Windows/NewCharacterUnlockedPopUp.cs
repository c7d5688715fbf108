/*
 * Shows a popup for a newly unlocked character. Initialize spawns a copy of the character model
 * for ShopManager's newItem under characterParent, scales it up, fills in the name and description
 * text, and turns on the effect object. The main button closes the popup, destroys the spawned
 * model and invokes mainCallback. Escape only hides the popup.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TMPro;

public class NewCharacterUnlockedPopUp : PanelPopup
{
    [SerializeField]
    protected Button mainButton;

    [SerializeField]
    TextMeshProUGUI characterName;

    [SerializeField]
    TextMeshProUGUI descText;

    [SerializeField]
    TextMeshProUGUI buttonText;

    [SerializeField]
    Transform characterParent;

    [SerializeField]
    GameObject fx;

    ShopItemCharacter item;

    Action mainCallback;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);

        mainButton.onClick.AddListener(MainButton_OnClick);
        descText.text = LocalisationManager.Instance.GetTextByKey("ui.popup.NewCharacterUnlocked");

        // If ShopManager has no newItem, no model is spawned and item stays null.
        NewCharacterInstance();

        fx.SetActive(true);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    public void OpenDailyChallenge()
    {
        // The leaderboard opens only when the daily challenge is not completed and it has not
        // already been shown. Setting LeaderboardDisplayedOnEnable afterwards makes later calls do
        // nothing until that flag is reset.
        if (!StatisticsManager.Instance.IsDailyChallengeCompleted &&
            !StatisticsManager.Instance.LeaderboardDisplayedOnEnable)
        {
            GameManager.Instance.UpdateDailyChallenge(StatisticsManager.Instance.DailyScore);
            UIManager.Instance.OpenModal<LeaderBoardPanel>();
            StatisticsManager.Instance.LeaderboardDisplayedOnEnable = true;
            StatisticsManager.Instance.IsLeaderBoardShown = true;
        }
    }

    public virtual void MainButton_OnClick()
    {
        fx.SetActive(false);
        Hide();
        // The spawned model is destroyed 0.2 s later rather than at once.
        Destroy(item.gameObject, 0.2f);
        mainCallback?.Invoke();
    }

    void NewCharacterInstance()
    {
        if (ShopManager.Instance.newItem != null)
        {
            item = Instantiate(ShopManager.Instance.GetCharacter(ShopManager.Instance.newItem.CharacterType));
            item.transform.parent = characterParent;
            item.transform.localPosition = new Vector3(0, 0, 0);
            // The model scales from its current size to 160 on each axis over 0.5 s.
            item.transform.DOScale(new Vector3(160, 160, 160), 0.5f);
            characterParent.eulerAngles = new Vector3(15, 21, 5.5f);
            characterName.text = item.LocalizedName;

            // Each GameObject in the spawned character that carries a ParticleSystem is
            // deactivated.
            var effects = item.GetComponentsInChildren<ParticleSystem>();

            foreach (var e in effects)
            {
                e.gameObject.SetActive(false);
            }
        }
    }


}
