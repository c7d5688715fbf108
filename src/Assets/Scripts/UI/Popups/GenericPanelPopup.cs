/*
 * Reusable message popup. SetGenericPopup fills the title, description and button from
 * localization keys, falling back to the given text, and stores an optional main-button callback.
 * SetWaitPopup switches to the wait elements instead. Both cancel a hide in progress so a reused
 * popup stays open.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenericPanelPopup : PanelPopup
{
	[SerializeField]
	protected Button closeButton;

	[SerializeField]
	protected Button mainButton;

	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private TextMeshProUGUI descText;

	[SerializeField]
	private TextMeshProUGUI buttonText;

	[SerializeField]
	private GameObject interactableElements;

	[SerializeField]
	private GameObject waitElements;

	private Action mainCallback;

	public override void Initialize(Transform active, Transform inactive)
	{
		base.Initialize(active, inactive);
		closeButton.onClick.AddListener(CloseButton_OnClick);
		mainButton.onClick.AddListener(MainButton_OnClick);
	}

	public void SetGenericPopup(string titleKey, string titleDesc, string titleButton = "ui.screen.roulette.accept", Action buttonCallback = null)
	{
		// The wait elements are toggled only when interactableElements is assigned.
		if (interactableElements != null)
		{
			interactableElements.SetActive(true);
			waitElements.SetActive(false);
		}
		if (isHiding)
		{
			CancelHide();
		}
		titleText.text = LocalisationManager.LocalizedStringOrSource(titleKey);
		descText.text = LocalisationManager.LocalizedStringOrSource(titleDesc);
		buttonText.text = LocalisationManager.LocalizedStringOrSource(titleButton);
		// Each call replaces the callback, and passing null clears it, so an earlier caller's
		// action never carries over.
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
		// With the callback cleared, the main button only hides the popup.
		mainCallback = null;
		titleText.text = LocalisationManager.LocalizedStringOrSource(titleKey);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Hide();
		}
	}

	private void CloseButton_OnClick()
	{
		Hide();
	}

	public virtual void MainButton_OnClick()
	{
		// Hide starts before the callback runs, so a callback that calls SetGenericPopup again
		// cancels that hide through CancelHide.
		Hide();
		if (mainCallback != null)
		{
			mainCallback();
		}
	}
}
