using UnityEngine;

/// <summary>
/// Offers to remove the ads after an interstitial ended a run; closing it (or buying) goes on to
/// the result screen.
/// </summary>
public class NoAdsPopup : GenericPanelPopup
{
    #region Fields

    private const string TITLE_KEY = "ui.screen.shop.coins.noadspurchase";
    private const string NO_ADS_PRODUCT = "removeads";

    #endregion

    #region Methods

    protected override void Show()
    {
        base.Show();
        SetGenericPopup(TITLE_KEY, SingletonMonoBehaviour<ShopManager>.Instance.GetLocalizedPrice(NO_ADS_PRODUCT), "ui.screen.roulette.accept", BuyNoAds);
    }

    /// <summary>
    /// Closes the offer once the ads are removed.
    /// </summary>
    public void HideSaveMe()
    {
        Hide();
    }

    protected override void Hide()
    {
        bool wasOpen = gameObject.activeSelf && !isHiding;
        base.Hide();
        if (wasOpen)
        {
            SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
        }
    }

    private void BuyNoAds()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button");
        }
        else
        {
            SingletonMonoBehaviour<ShopManager>.Instance.BuyProductNoAds();
        }
    }

    #endregion
}
