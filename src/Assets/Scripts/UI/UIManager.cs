using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Opens and closes the UI panels. Each panel is instantiated from its prefab the first time it
/// is asked for and initialized once. One menu (a full screen) is open at a time; modals (popups)
/// and overlays (the coins panel) open over it.
/// </summary>
public class UIManager : SingletonMonoBehaviour<UIManager>
{
    #region Fields

    [SerializeField] private List<PanelBase> panelPrefabs = new List<PanelBase>();
    [SerializeField] private Transform activePanels;
    [SerializeField] private Transform inactivePanels;

    private readonly Dictionary<Type, PanelBase> panels = new Dictionary<Type, PanelBase>();
    private PanelBase menu;
    private EventSystem eventSystem;

    #endregion

    #region Menus

    public T OpenMenu<T>() where T : PanelBase
    {
        T panel = GetPanel<T>();
        if (menu != panel)
        {
            CloseMenu();
            menu = panel;
        }
        if (!panel.IsActive)
        {
            panel.Init();
        }
        return panel;
    }

    public T GetMenu<T>() where T : PanelBase
    {
        return GetPanel<T>();
    }

    public void CloseMenu()
    {
        if (menu != null)
        {
            ClosePanel(menu);
            menu = null;
        }
    }

    #endregion

    #region Modals

    /// <summary>
    /// Opens the popup, or opens it again (a popup still hiding stays on screen).
    /// </summary>
    public T OpenModal<T>() where T : PanelBase
    {
        T panel = GetPanel<T>();
        panel.Init();
        return panel;
    }

    public T GetModal<T>() where T : PanelBase
    {
        return GetPanel<T>();
    }

    public void CloseModal<T>() where T : PanelBase
    {
        PanelBase panel;
        if (panels.TryGetValue(typeof(T), out panel))
        {
            ClosePanel(panel);
        }
    }

    #endregion

    #region Overlays

    public T OpenOverlay<T>() where T : PanelBase
    {
        T panel = GetPanel<T>();
        if (!panel.IsActive)
        {
            panel.Init();
        }
        return panel;
    }

    public T GetOverlay<T>() where T : PanelBase
    {
        return GetPanel<T>();
    }

    public void CloseOverlay<T>() where T : PanelBase
    {
        CloseModal<T>();
    }

    #endregion

    #region Result screen

    public void SetSkipButton()
    {
        ResultPanel result = GetOpenPanel<ResultPanel>();
        if (result != null)
        {
            result.SetPrice();
        }
    }

    public void CloseMissionProposal()
    {
        ResultPanel result = GetOpenPanel<ResultPanel>();
        if (result != null)
        {
            result.HideProposal(ProposalMenuType.MissionProgress);
        }
    }

    public void OpenMissionProposal()
    {
        ResultPanel result = GetOpenPanel<ResultPanel>();
        if (result != null)
        {
            result.SetMissionProgressProposal();
            result.ShowProposal(ProposalMenuType.MissionProgress);
        }
    }

    #endregion

    #region Input

    /// <summary>
    /// Blocks (false) or allows (true) every click on the UI. A disabled event system is no longer current, so the one last seen is kept.
    /// </summary>
    public void SetInput(bool isEnabled)
    {
        if (EventSystem.current != null)
        {
            eventSystem = EventSystem.current;
        }
        if (eventSystem != null)
        {
            eventSystem.enabled = isEnabled;
        }
    }

    #endregion

    #region Private

    private T GetPanel<T>() where T : PanelBase
    {
        PanelBase panel;
        if (panels.TryGetValue(typeof(T), out panel) && panel != null)
        {
            return (T)panel;
        }

        PanelBase prefab = panelPrefabs.Find(p => p != null && p.GetType() == typeof(T));
        if (prefab == null)
        {
            throw new InvalidOperationException("UIManager has no prefab for panel " + typeof(T).Name);
        }

        T instance = (T)Instantiate(prefab, inactivePanels);
        panels[typeof(T)] = instance;
        instance.Initialize(activePanels, inactivePanels);
        instance.gameObject.SetActive(false);
        return instance;
    }

    private T GetOpenPanel<T>() where T : PanelBase
    {
        PanelBase panel;
        if (panels.TryGetValue(typeof(T), out panel) && panel != null && panel.IsActive)
        {
            return (T)panel;
        }
        return null;
    }

    private static void ClosePanel(PanelBase panel)
    {
        if (panel != null && panel.IsActive)
        {
            panel.Finish();
        }
    }

    #endregion
}
