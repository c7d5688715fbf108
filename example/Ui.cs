using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What a player sees and touches on the UI canvas: the open panels, their labels and buttons.
/// </summary>
public static class Ui
{
    /// <summary>The open panels (active, under the canvas) in hierarchy order, with their labels and buttons.</summary>
    public static string Describe()
    {
        StringBuilder text = new StringBuilder();
        foreach (PanelBase panel in Scene.Canvas.GetComponentsInChildren<PanelBase>().Where(p => p.gameObject.activeInHierarchy))
        {
            text.AppendLine("[" + panel.name + "]");
            foreach (TMP_Text label in panel.GetComponentsInChildren<TMP_Text>())
            {
                if (!string.IsNullOrEmpty(label.text) && Owner(label) == panel)
                {
                    text.AppendLine("  " + label.name + ": " + label.text.Replace("\n", " "));
                }
            }
            List<string> buttons = panel.GetComponentsInChildren<Button>().Where(b => Owner(b) == panel).Select(b => b.interactable ? b.name : b.name + " (off)").ToList();
            if (buttons.Count > 0)
            {
                text.AppendLine("  buttons: " + string.Join(", ", buttons));
            }
        }
        return text.ToString();
    }

    /// <summary>Presses the active button, or pointer-down trigger, whose name or path ends with the given name.</summary>
    public static string Click(string name)
    {
        if (!InputOn())
        {
            return "input blocked";
        }
        foreach (Button button in Scene.Canvas.GetComponentsInChildren<Button>())
        {
            if (Matches(button.transform, name))
            {
                if (!button.interactable)
                {
                    return name + " is not interactable";
                }
                button.onClick.Invoke();
                return null;
            }
        }
        foreach (EventTrigger trigger in Scene.Canvas.GetComponentsInChildren<EventTrigger>())
        {
            if (Matches(trigger.transform, name))
            {
                trigger.OnPointerDown(new PointerEventData(EventSystem.current));
                return null;
            }
        }
        return "no active button " + name;
    }

    /// <summary>Drags the named object by dx pixels: begin, drag, end.</summary>
    public static string Drag(string name, float dx)
    {
        foreach (Transform t in Scene.Canvas.GetComponentsInChildren<Transform>())
        {
            if (Matches(t, name) && t.GetComponent<IDragHandler>() != null)
            {
                PointerEventData data = new PointerEventData(EventSystem.current) { position = new Vector2(540f, 960f), pressPosition = new Vector2(540f, 960f) };
                t.GetComponent<IBeginDragHandler>()?.OnBeginDrag(data);
                data.delta = new Vector2(dx, 0f);
                data.position += data.delta;
                t.GetComponent<IDragHandler>().OnDrag(data);
                data.delta = Vector2.zero;
                t.GetComponent<IEndDragHandler>()?.OnEndDrag(data);
                return null;
            }
        }
        return "nothing to drag named " + name;
    }

    /// <summary>A touch of the screen reaches the pointer-down triggers of the open panels (the tap-to-play area).</summary>
    public static void PointerDownOnScreen()
    {
        if (!InputOn())
        {
            return;
        }
        foreach (EventTrigger trigger in Scene.Canvas.GetComponentsInChildren<EventTrigger>())
        {
            if (trigger.triggers.Any(e => e.eventID == EventTriggerType.PointerDown))
            {
                trigger.OnPointerDown(new PointerEventData(EventSystem.current));
            }
        }
    }

    private static bool InputOn()
    {
        EventSystem events = Scene.Root.GetComponentInChildren<EventSystem>();
        return events == null || events.enabled;
    }

    private static PanelBase Owner(Component c)
    {
        return c.GetComponentInParent<PanelBase>();
    }

    private static bool Matches(Transform t, string name)
    {
        string path = t.name;
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            path = p.name + "/" + path;
        }
        return t.name == name || path.EndsWith("/" + name);
    }
}
