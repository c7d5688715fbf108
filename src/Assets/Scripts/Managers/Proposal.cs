using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One proposal row of the result screen (mission, roulette, free gift, try a character…):
/// shown and hidden with a scale or a slide from the side.
/// </summary>
public class Proposal : MonoBehaviour
{
    public enum AnimationType { Scale, Slide }

    #region Fields

    [SerializeField] private ProposalMenuType type;
    [SerializeField] private Button button;
    [SerializeField] private Button closeButton;
    [SerializeField] private TextMeshProUGUI label;
    [SerializeField] private float duration = 0.3f;
    [SerializeField] private float slideDistance = 1000f;

    public AnimationType animationType;

    private Vector3 shownPosition;
    private bool isPositionKept;

    #endregion

    #region Properties

    public ProposalMenuType Type
    {
        get { return type; }
    }

    public Button Button
    {
        get { return button; }
    }

    public Button CloseButton
    {
        get { return closeButton; }
    }

    public TextMeshProUGUI Label
    {
        get { return label; }
    }

    #endregion

    #region Methods

    public void Show(float delay)
    {
        KeepShownPosition();
        transform.DOKill();
        gameObject.SetActive(true);
        if (animationType == AnimationType.Slide)
        {
            transform.localScale = Vector3.one;
            transform.localPosition = shownPosition + new Vector3(slideDistance, 0f, 0f);
            transform.DOLocalMoveX(shownPosition.x, duration).SetDelay(delay).SetEase(Ease.OutCubic);
        }
        else
        {
            transform.localPosition = shownPosition;
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, duration).SetDelay(delay).SetEase(Ease.OutBack);
        }
    }

    public void Hide()
    {
        KeepShownPosition();
        transform.DOKill();
        gameObject.SetActive(false);
        transform.localPosition = shownPosition;
        transform.localScale = Vector3.one;
    }

    public void AnimatedHide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        KeepShownPosition();
        transform.DOKill();
        if (animationType == AnimationType.Slide)
        {
            transform.DOLocalMoveX(shownPosition.x - slideDistance, duration).SetEase(Ease.InCubic).OnComplete(Hide);
        }
        else
        {
            transform.DOScale(0f, duration).SetEase(Ease.InBack).OnComplete(Hide);
        }
    }

    private void KeepShownPosition()
    {
        if (!isPositionKept)
        {
            shownPosition = transform.localPosition;
            isPositionKept = true;
        }
    }

    #endregion
}
