/*
 * Builds two lookup tables from inspector-filled lists: groups of level components keyed by the
 * type of each group's first element, and single pickups keyed by their own type. Each map is
 * built lazily on first access to its property and then kept, so later edits to the lists are not
 * picked up. When a type appears twice, the first entry stays and the later one is only logged.
 * The lookup methods log an error and return null for a type with no entry.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Manager which holds links between level component types and components
/// </summary>
public class LevelComponentsDataManager : SingletonMonoBehaviour<LevelComponentsDataManager>
{
    /// <summary>
    /// Each group must hold at least one component, since its key is read from element 0; an empty
    /// array throws when the map is built.
    /// </summary>
    [SerializeField]
    private List<DefaultLevelComponents> defaultLevelComponents;
    [SerializeField]
    private List<LevelComponent> pickupLevelComponents;

    private Dictionary<LevelComponentType, LevelComponent[]> componentsMap;
    private Dictionary<LevelComponentType, LevelComponent> pickupsMap;

    public Dictionary<LevelComponentType, LevelComponent[]> ComponentsMap
    {
        get
        {
            if (componentsMap == null)
            {
                componentsMap = new Dictionary<LevelComponentType, LevelComponent[]>();
                foreach (DefaultLevelComponents defaultComponent in defaultLevelComponents)
                {
                    // Two groups whose first elements share a type collide here even if their
                    // other elements differ.
                    if (componentsMap.ContainsKey(defaultComponent.LevelComponents[0].ComponentType))
                    {
                        Debug.LogError("duplicate : " + defaultComponent.LevelComponents[0].gameObject.name + "  :  " + componentsMap[defaultComponent.LevelComponents[0].ComponentType][0].gameObject);
                    }
                    else
                    {
                        componentsMap.Add(defaultComponent.LevelComponents[0].ComponentType, defaultComponent.LevelComponents);
                    }
                }
            }

            return componentsMap;
        }
    }

    public Dictionary<LevelComponentType, LevelComponent> PickupsMap
    {
        get
        {
            if (pickupsMap == null)
            {
                pickupsMap = new Dictionary<LevelComponentType, LevelComponent>();
                foreach (LevelComponent pickup in pickupLevelComponents)
                {
                    if (pickupsMap.ContainsKey(pickup.ComponentType))
                    {
                        Debug.LogError("duplicate : " + pickup.gameObject.name + "  :  " + pickupsMap[pickup.ComponentType].gameObject);
                    }
                    else
                    {
                        pickupsMap.Add(pickup.ComponentType, pickup);
                    }
                }
            }

            return pickupsMap;
        }
    }

    public LevelComponent[] GetLevelComponentByType(LevelComponentType componentType)
    {
        LevelComponent[] component;
        // On a miss TryGetValue leaves component null, so callers receive null after the error
        // log.
        if (!ComponentsMap.TryGetValue(componentType, out component))
        {
            Debug.LogError("missing component : " + componentType);
        }
        return component;
    }

    public LevelComponent GetLevelPickupsByType(LevelComponentType componentType)
    {
        LevelComponent component;
        if (!PickupsMap.TryGetValue(componentType, out component))
        {
            Debug.LogError("missing component : " + componentType);
        }
        return component;
    }
}


/// <summary>
/// Data class for holding level component for each level component type
/// </summary>
[System.Serializable]
class DefaultLevelComponents
{
    /// <summary>
    /// Only element 0 decides the map key; the types of the other elements are never checked.
    /// </summary>
    public LevelComponent[] LevelComponents;
}
