/*
 * Shows a one-step input hint, either "release" or "hold", and animates a hand and an expanding
 * circle with DOTween. It hides itself through the game manager's tutorial once the mouse button
 * state matches the hint. SetIsTop picks the mode and starts the matching looping animation, and
 * Update polls input every frame. Each Play method kills the stored sequence before building a new
 * one, so at most one looping sequence runs.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : PanelBase {
    private const string TOP = "RELEASE TO DIVE!";
    private const string BOTTOM = "HOLD TO FLY!";

    [SerializeField] private TextMeshProUGUI label;
    [SerializeField] private Image hand;
    [SerializeField] private Image circle;

    /// <summary>
    /// True means release mode. Update reads it to decide which button state ends the hint; it is
    /// false (hold mode) until SetIsTop runs.
    /// </summary>
    private bool isTop;

    private Sequence animationSequence;

    public void SetIsTop(bool istop) {
        isTop = istop;

        label.text = istop ? TOP : BOTTOM;
        // The zero-duration fade makes the text transparent at once, so the next tween always
        // fades it in from 0 over 0.2 s.
        label.DOFade(0f, 0f);
        label.DOFade(1.0f, 0.2f);

        if (isTop) {
            PlayRelease();
        } else {
            PlayHold();
        }
    }

    private void Update() {
        bool actionInput = Input.GetMouseButton(0);
        // In release mode the first frame without the primary button held hides the tutorial; in
        // hold mode the first frame with it held does.
        if (isTop) {
            if (!actionInput) {
                SingletonMonoBehaviour<GameManager>.Instance.Tutorial.Hide();
            }
        } else {
            if (actionInput) {
                SingletonMonoBehaviour<GameManager>.Instance.Tutorial.Hide();
            }
        }

    }

    private void PlayRelease() {
        if (animationSequence != null) animationSequence.Kill();

        hand.DOFade(1f, 0f);
        hand.rectTransform.localScale = Vector3.one * 0.9f;
        circle.rectTransform.localScale = Vector2.one;
        circle.DOFade(0f, 0f);
        animationSequence = DOTween.Sequence();

        animationSequence.Append(circle.DOFade(0.8f, 0.2f));
        animationSequence.Join(circle.rectTransform.DOScale(2f, 0.5f));
        animationSequence.Append(circle.rectTransform.DOScale(4f, 0.6f));
        animationSequence.Join(circle.DOFade(0f, 0.6f));

        // Join aligns with the last appended step, which starts at 0.5 s. With its delay the hand
        // grows from 0.5+0.3=0.8 s to 1.6 s, then fades out to 1.8 s, resets scale to 2.05 s and
        // fades in to 2.55 s, so one loop lasts 2.55 s.
        animationSequence.Join(hand.rectTransform.DOScale(1.0f, 0.8f).SetEase(Ease.OutBack).SetDelay(0.3f));

        animationSequence.Append(hand.DOFade(0.0f, 0.2f));
        animationSequence.Append(hand.rectTransform.DOScale(0.9f, 0.25f));
        animationSequence.Append(hand.DOFade(1.0f, 0.5f).SetEase(Ease.InCubic));

        // -1 repeats forever, until the next Play call kills the sequence.
        animationSequence.SetLoops(-1);
    }

    private void PlayHold() {
        hand.DOFade(0f, 0f);
        hand.DOFade(1f, 0.3f);
        hand.rectTransform.localScale = Vector3.one;
        // These hand tweens are not part of the sequence, so Kill below leaves them running; the
        // hand shrinks once to 0.9 like a press.
        hand.rectTransform.DOScale(0.9f, 0.4f).SetEase(Ease.InBack);

        if (animationSequence != null) animationSequence.Kill();

        circle.rectTransform.localScale = Vector2.one;
        circle.DOFade(0f, 0f);
        animationSequence = DOTween.Sequence();

        animationSequence.Append(circle.DOFade(0.8f, 0.2f));
        animationSequence.Join(circle.rectTransform.DOScale(2f, 0.5f));
        animationSequence.Append(circle.rectTransform.DOScale(4f, 0.8f));
        animationSequence.Join(circle.DOFade(0f, 0.8f));
        // The circle loop starts 0.4 s after the hand's press-in tween begins, when that tween
        // ends.
        animationSequence.SetDelay(0.4f);

        animationSequence.SetLoops(-1);
    }
}
