using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Fills what the scene does not set, as Unity's serialization would hold it: strings, arrays, lists and
/// serializable classes are never null, and a missing reference gets a blank placeholder object of its
/// type (missing art), a child named after the field.
/// </summary>
public static class Placeholders
{
    private static readonly Assembly game = typeof(PanelBase).Assembly;
    private static readonly HashSet<(object, string)> leftEmpty = new HashSet<(object, string)>();

    /// <summary>Leaves a reference unset that the game itself fills at run time (looked up when null).</summary>
    public static void LeaveEmpty(object target, string field)
    {
        leftEmpty.Add((target, field));
    }

    /// <summary>Fills every game component under the object, and the placeholders made for them.</summary>
    public static void Fill(GameObject root)
    {
        foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            Fill(component, 0);
        }
    }

    private static void Fill(object target, int depth)
    {
        if (target == null || target.GetType().Assembly != game || depth > 3)
        {
            return;
        }
        Transform holder = (target as Component)?.transform;
        foreach (FieldInfo field in SerializedFields(target.GetType()))
        {
            if (leftEmpty.Contains((target, field.Name)))
            {
                continue;
            }
            object value = field.GetValue(target);
            Type type = field.FieldType;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value as Object == null && holder != null)
                {
                    Object blank = Make(type, field.Name, holder);
                    field.SetValue(target, blank);
                    if (blank is Component c)
                    {
                        foreach (MonoBehaviour inner in c.GetComponents<MonoBehaviour>())
                        {
                            Fill(inner, depth + 1);
                        }
                    }
                }
            }
            else if (value == null && type == typeof(string))
            {
                field.SetValue(target, "");
            }
            else if (value == null && type.IsArray)
            {
                field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
            }
            else if (value == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                field.SetValue(target, Activator.CreateInstance(type));
            }
            else if (value == null && type.Assembly == game && type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                value = Activator.CreateInstance(type);
                field.SetValue(target, value);
                Fill(value, depth + 1);
            }
        }
    }

    /// <summary>A blank object of the type: a child object named after the field for components.</summary>
    private static Object Make(Type type, string name, Transform holder)
    {
        if (type == typeof(Object))
        {
            type = typeof(GameObject);
        }
        if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
        {
            GameObject child = Scene.Child(holder.gameObject, name);
            if (type == typeof(GameObject))
            {
                return child;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.transform;
            }
            return child.AddComponent(Concrete(type));
        }
        if (type == typeof(Texture2D) || type == typeof(Texture))
        {
            return new Texture2D(2, 2) { name = name };
        }
        Object blank = (Object)Activator.CreateInstance(type, true);
        blank.name = name;
        return blank;
    }

    private static Type Concrete(Type type)
    {
        if (type == typeof(Collider))
        {
            return typeof(BoxCollider);
        }
        if (type == typeof(Renderer))
        {
            return typeof(MeshRenderer);
        }
        if (type == typeof(Graphic))
        {
            return typeof(Image);
        }
        return type;
    }

    /// <summary>The fields Unity serializes: public ones and those marked [SerializeField], base classes included.</summary>
    private static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || (field.Attributes & FieldAttributes.NotSerialized) != 0 || field.Name.Contains("k__BackingField") || typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                if (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null)
                {
                    yield return field;
                }
            }
        }
    }
}
