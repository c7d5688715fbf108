using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as Unity would load it: every manager, the cameras, the UI canvas
/// with a prefab for every panel, and the level (SceneLevel). Prefabs wait under an inactive holder.
/// The whole scene is built inactive and then activated, so every Awake sees the finished scene.
/// </summary>
public static class Scene
{
    public static GameObject Root { get; private set; }
    public static GameObject Prefabs { get; private set; }
    public static GameObject Canvas { get; private set; }

    private static readonly Assembly game = typeof(PanelBase).Assembly;
    private static Camera uiCamera;

    public static void Build()
    {
        Root = new GameObject("Scene");
        Root.SetActive(false);
        Prefabs = new GameObject("Prefabs");
        Prefabs.SetActive(false);

        GameObject managers = Child(Root, "Managers");
        // the project's script execution order: the online settings come before the managers that read them
        foreach (Type type in game.GetTypes().Where(IsManager).OrderBy(type => type != typeof(OnlineSettingsManager)))
        {
            Child(managers, type.Name).AddComponent(type);
        }
        BuildCameras();
        BuildCanvas();
        SceneLevel.Build(Root, Prefabs);

        Placeholders.Fill(Prefabs);
        Placeholders.Fill(Root);
        Root.SetActive(true);
    }

    /// <summary>A new child object of the parent.</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name);
        if (parent.transform is RectTransform)
        {
            child.AddComponent<RectTransform>();
        }
        child.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
        {
            child.AddComponent(type);
        }
        return child;
    }

    /// <summary>Sets a serialized field by name.</summary>
    public static void Set(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    /// <summary>A field by name, private fields of base classes included; null when it has none and it is not required.</summary>
    public static FieldInfo Field(object target, string field, bool required = true)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                return info;
            }
        }
        return required ? throw new MissingFieldException(target.GetType().Name, field) : null;
    }

    private static bool IsManager(Type type)
    {
        for (Type t = type.BaseType; t != null; t = t.BaseType)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>))
            {
                return !type.IsAbstract && !type.IsGenericType;
            }
        }
        return false;
    }

    /// <summary>The world camera, the UI camera (DistancePanel reads allCameras[1]) and the character panel's photo set.</summary>
    private static void BuildCameras()
    {
        GameObject world = Child(Root, "Main Camera", typeof(Camera));
        world.tag = "MainCamera";
        world.AddComponent<CameraController>();
        uiCamera = Child(Root, "UI Camera", typeof(Camera)).GetComponent<Camera>();
        GameObject render = Child(Root, "RenderCamera", typeof(Camera));
        render.tag = "RenderCamera";
        render.GetComponent<Camera>().targetTexture = new RenderTexture(512, 512, 24);
        GameObject photo = Child(Root, "PhotoCall");
        photo.tag = "PhotoCall";
        photo.AddComponent<RectTransform>();
        Child(photo, "Background", typeof(Image));
        Child(photo, "Character", typeof(Image));
        Child(photo, "Name", typeof(TextMeshProUGUI));
        Child(Root, "Directional Light", typeof(Light));
    }

    /// <summary>The canvas with its active and inactive panel holders, the event system and a prefab for every panel.</summary>
    private static void BuildCanvas()
    {
        Canvas = Child(Root, "Canvas");
        Canvas.AddComponent<RectTransform>();
        Canvas.AddComponent<Canvas>().worldCamera = uiCamera;
        GameObject active = Child(Canvas, "ActivePanels");
        GameObject inactive = Child(Canvas, "InactivePanels");
        Child(Root, "EventSystem", typeof(EventSystem));

        List<PanelBase> prefabs = new List<PanelBase>();
        GameObject panels = Child(Prefabs, "Panels");
        panels.AddComponent<RectTransform>();
        foreach (Type type in game.GetTypes().Where(t => typeof(PanelBase).IsAssignableFrom(t) && !t.IsAbstract))
        {
            prefabs.Add((PanelBase)Child(panels, type.Name, typeof(Image)).AddComponent(type));
        }
        UIManager ui = Root.GetComponentInChildren<UIManager>(true);
        Set(ui, "panelPrefabs", prefabs);
        Set(ui, "activePanels", active.transform);
        Set(ui, "inactivePanels", inactive.transform);
        ScenePanels.Build(panels);
    }
}
