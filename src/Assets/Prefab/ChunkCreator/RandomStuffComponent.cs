/*
 * Restarts a child Animator each time this object is enabled, optionally switching it to its main
 * animation after a delay, and freezes it while the game is paused. OnEnable subscribes to
 * GameManager.OnGamePause and OnDisable unsubscribes, so repeated enables never stack handlers.
 */
using UnityEngine;

public class RandomStuffComponent : MonoBehaviour
{
    [SerializeField]
    private float activationAnimatorDelay;
    [SerializeField]
    private RandomStuffType stuffType;
    private Animator childAnimator;
    private const string MAIN_ANIMATION = "IsMainAnimation";

    /// <summary>
    /// Found lazily, including inactive children, and cached.
    /// </summary>
    private Animator ChildAnimator
    {
        get
        {
            if (childAnimator == null)
            {
                childAnimator = GetComponentInChildren<Animator>(true);
            }
            return childAnimator;
        }
    }

    public RandomStuffType StuffType
    {
        get
        {
            return stuffType;
        }
    }

    private void OnEnable()
    {
        if (ChildAnimator != null)
        {
            ChildAnimator.Rebind();
            ChildAnimator.enabled = true;
            ChildAnimator.gameObject.SetActive(true);
            // The bool is set only on an Animator that has parameters, and the check inside runs
            // after the delay, when this object may already be disabled.
            if (ChildAnimator.parameters.Length > 0)
            {
                SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
                {
                    if (gameObject.activeInHierarchy)
                    {
                        ChildAnimator.SetBool(MAIN_ANIMATION, true);
                    }
                }, activationAnimatorDelay);
            }
        }
        GameManager.OnGamePause += GameManager_OnGamePause;

    }

    private void OnDisable()
    {
        if (ChildAnimator != null)
        {
            ChildAnimator.Rebind();
            ChildAnimator.enabled = false;
        }
        GameManager.OnGamePause -= GameManager_OnGamePause;
    }
    private void GameManager_OnGamePause(bool isPaused)
    {
        if (ChildAnimator != null)
        {
            ChildAnimator.enabled = !isPaused;
        }
    }
}
