/*
 * Shows a popup with a cost and an action button. SetPopup localises the texts, picks the token
 * icon and stores the callback. The main button hides the popup and runs the callback, and the
 * close button only hides it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpentTokensPanelPopup : PanelPopup
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button mainButton;

    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI descText;
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private TextMeshProUGUI quantityText;

    [SerializeField] private Image quantityIcon;
    [SerializeField] private Image buttonIcon;
    [SerializeField] private Sprite[] icons;

    /// <summary>
    /// Values index icons directly, so icons must hold a sprite for each value in this order: Coin
    /// 0, Heart 1, Headstart 2.
    /// </summary>
    public enum TokenType
    {
        Coin,
        Heart,
        Headstart
    }
    System.Action mainCallback;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);

        closeButton.onClick.AddListener(CloseButton_OnClick);
        mainButton.onClick.AddListener(MainButton_OnClick);
    }

    public void SetPopup(string titleKey, string titleDesc, string titleButton, string costText, TokenType type, Action buttonCallback = null)
    {
        titleText.text = LocalisationManager.LocalizedStringOrSource(titleKey);
        descText.text = LocalisationManager.LocalizedStringOrSource(titleDesc);
        buttonText.text = LocalisationManager.LocalizedStringOrSource(titleButton);
        quantityText.text = LocalisationManager.LocalizedStringOrSource(costText);

        quantityIcon.sprite = icons[(int)type];
        buttonIcon.sprite = icons[(int)type];

        // Replaced on each call, so a null callback clears the previous one.
        mainCallback = buttonCallback;
    }

    private void OnDisable()
    {
        StatisticsManager.Instance.IsPopUpActive = 0;
    }

    void CloseButton_OnClick()
    {
        Hide();
    }

    void MainButton_OnClick()
    {
        // Hide runs before the callback, so anything the callback opens appears after this popup
        // is hidden.
        Hide();
        mainCallback?.Invoke();
    }
}
