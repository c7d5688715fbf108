/*
 * Asks the user to confirm quitting the app. Each time the popup is enabled it fills its title,
 * description and yes/no labels from localisation keys; accept calls Application.Quit, while
 * close, cancel or the Escape key only hide the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClosePopUp : PanelPopup
{
    [SerializeField] protected Button closeButton;

    [SerializeField] protected Button cancelButton;
    [SerializeField] protected Button acceptButton;

    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI descText;
    [SerializeField] private TextMeshProUGUI buttonTextCancel;
    [SerializeField] private TextMeshProUGUI buttonTextAccept;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);
        closeButton.onClick.AddListener(CloseButton_OnClick);
        acceptButton.onClick.AddListener(CloseApp);
        cancelButton.onClick.AddListener(CloseButton_OnClick);
    }

    /// <summary>
    /// Refreshed on every enable rather than once, so the text is re-read each time the popup
    /// appears.
    /// </summary>
    private void OnEnable()
    {
        titleText.text = LocalisationManager.LocalizedStringOrSource("ui.popup.closepopup.title");
        descText.text = LocalisationManager.LocalizedStringOrSource("ui.popup.closepopup.description");
        buttonTextCancel.text = LocalisationManager.LocalizedStringOrSource("ui.no");
        buttonTextAccept.text = LocalisationManager.LocalizedStringOrSource("ui.yes");
    }

    /// <summary>
    /// Escape is checked every frame while the popup is active and hides it without quitting.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    private void CloseApp()
    {
        Application.Quit();
    }

    private void CloseButton_OnClick()
    {
        Hide();
    }
}
