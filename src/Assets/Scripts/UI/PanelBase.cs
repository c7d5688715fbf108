using System;
using UnityEngine;

/// <summary>
/// A screen of the UI that UIManager instantiates from its prefab and opens or closes.
/// Init opens it (Show), Finish closes it (Hide); subclasses animate in their overrides and
/// end a hide with base.Hide, which parks the panel under the inactive parent.
/// </summary>
public class PanelBase : MonoBehaviour
{
    #region Fields

    protected bool stateActive;

    private Transform activeParent;
    private Transform inactiveParent;

    public Action OnShowEnd;
    public Action OnHideEnd;

    #endregion

    #region Properties

    public bool IsActive
    {
        get { return stateActive; }
    }

    public Transform Transform
    {
        get { return transform; }
    }

    public RectTransform Rect
    {
        get { return transform as RectTransform; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Called once by UIManager right after the panel is instantiated.
    /// </summary>
    public virtual void Initialize(Transform active, Transform inactive)
    {
        activeParent = active;
        inactiveParent = inactive;
    }

    public virtual void Init()
    {
        // On screen before Show runs: a Show may build content first (the roulette's slots) and look it up among active children.
        if (activeParent != null)
        {
            transform.SetParent(activeParent, false);
        }
        gameObject.SetActive(true);
        Show();
    }

    public virtual void Finish()
    {
        stateActive = false;
        Hide();
    }

    protected virtual void Show()
    {
        stateActive = true;
        if (activeParent != null)
        {
            transform.SetParent(activeParent, false);
        }
        gameObject.SetActive(true);
        if (OnShowEnd != null)
        {
            OnShowEnd();
        }
    }

    /// <summary>
    /// Ends a hide: the panel leaves the screen unless it was opened again meanwhile.
    /// </summary>
    protected virtual void Hide()
    {
        if (stateActive)
        {
            return;
        }
        gameObject.SetActive(false);
        if (inactiveParent != null)
        {
            transform.SetParent(inactiveParent, false);
        }
        if (OnHideEnd != null)
        {
            OnHideEnd();
        }
    }

    #endregion
}
