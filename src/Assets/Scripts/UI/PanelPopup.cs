using DG.Tweening;
using UnityEngine;

/// <summary>
/// A popup window: it grows in over movementDuration when shown and shrinks away over
/// fadeDuration when hidden. Popups close themselves with Hide(); opening one again while it
/// is still shrinking cancels the hide.
/// </summary>
public class PanelPopup : PanelBase
{
    #region Fields

    [SerializeField] protected float fadeDuration = 0.2f;
    [SerializeField] protected float movementDuration = 0.3f;

    protected bool isHiding;

    #endregion

    #region Methods

    protected override void Show()
    {
        if (isHiding)
        {
            CancelHide();
        }
        Transform.DOKill();
        Transform.localScale = Vector3.zero;
        base.Show();
        Transform.DOScale(1f, movementDuration).SetEase(Ease.OutBack);
    }

    protected override void Hide()
    {
        stateActive = false;
        if (isHiding || !gameObject.activeSelf)
        {
            return;
        }
        isHiding = true;
        Transform.DOKill();
        Transform.DOScale(0f, fadeDuration).SetEase(Ease.InBack).OnComplete(HideEnd);
    }

    /// <summary>
    /// Stops a hide under way and leaves the popup open.
    /// </summary>
    protected void CancelHide()
    {
        if (!isHiding)
        {
            return;
        }
        Transform.DOKill();
        Transform.localScale = Vector3.one;
        isHiding = false;
        stateActive = true;
    }

    private void HideEnd()
    {
        isHiding = false;
        Transform.localScale = Vector3.one;
        base.Hide();
    }

    #endregion
}
