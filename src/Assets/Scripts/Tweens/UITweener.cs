using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The easing of a tween.
/// </summary>
public enum Method
{
    Linear,
    EaseInOut,
}

/// <summary>
/// Base of the tween components: while enabled, moves its factor from 0 to 1 over duration seconds
/// (scaled game time, or real time when ignoreTimeScale) and samples the eased factor.
/// Enabling a finished tween plays it again from the beginning.
/// </summary>
public abstract class UITweener : MonoBehaviour, ITweener
{
    public enum Style
    {
        Once,
        PingPong,
    }

    #region Public Fields

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    #endregion Public Fields

    #region Private Fields

    private float factor;
    private float direction = 1f;
    private bool isFinished;
    private List<Action<ITweener>> onFinished;

    #endregion Private Fields

    #region Unity Methods

    protected virtual void OnEnable()
    {
        if (isFinished)
        {
            isFinished = false;
            factor = 0f;
            direction = 1f;
            Sample(0f);
        }
    }

    protected virtual void Update()
    {
        float deltaTime = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        factor += direction * (duration > 0f ? deltaTime / duration : 1f);

        bool finished = false;
        if (factor >= 1f || factor <= 0f)
        {
            switch (style)
            {
                case Style.Once:
                    factor = Mathf.Clamp01(factor);
                    finished = true;
                    break;
                case Style.PingPong:
                    factor = factor >= 1f ? 2f - factor : -factor;
                    direction = -direction;
                    break;
            }
        }

        Sample(Ease(factor));

        if (finished)
        {
            isFinished = true;
            enabled = false;
            RunOnFinished();
        }
    }

    #endregion Unity Methods

    #region Public Methods

    public void AddOnFinishedDelegate(Action<ITweener> callback)
    {
        if (onFinished == null)
        {
            onFinished = new List<Action<ITweener>>();
        }
        onFinished.Add(callback);
    }

    public void RemoveOnFinishedDelegate(Action<ITweener> callback)
    {
        if (onFinished != null)
        {
            onFinished.Remove(callback);
        }
    }

    /// <summary>
    /// Character removes its timed callback by id; this game adds none, so there is nothing to remove.
    /// </summary>
    public void RemoveTimedCallback(string id)
    {
    }

    /// <summary>
    /// Jumps to the begin state and stops; enabling plays it from there.
    /// </summary>
    public void SetBeginStateImmediately()
    {
        factor = 0f;
        direction = 1f;
        isFinished = false;
        Sample(0f);
        enabled = false;
    }

    /// <summary>
    /// Jumps to the end state and stops.
    /// </summary>
    public void SetEndStateImmediately()
    {
        factor = 1f;
        direction = 1f;
        isFinished = true;
        Sample(1f);
        enabled = false;
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Puts the target in the state of the eased factor t (0 begin, 1 end).
    /// </summary>
    protected abstract void Sample(float t);

    /// <summary>
    /// Starts the tween from its current factor 0 on go's component of type T (added when missing).
    /// </summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tweener = go.GetComponent<T>();
        if (tweener == null)
        {
            tweener = go.AddComponent<T>();
        }
        tweener.duration = duration;
        tweener.factor = 0f;
        tweener.direction = 1f;
        tweener.isFinished = false;
        tweener.enabled = true;
        return tweener;
    }

    #endregion Protected Methods

    #region Private Methods

    private float Ease(float t)
    {
        switch (method)
        {
            case Method.EaseInOut:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            default:
                return t;
        }
    }

    private void RunOnFinished()
    {
        if (onFinished == null)
        {
            return;
        }
        foreach (Action<ITweener> callback in onFinished.ToArray())
        {
            callback(this);
        }
    }

    #endregion Private Methods
}
