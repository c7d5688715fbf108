using UnityEngine;

/// <summary>The level part of the scene: level, chunks, blocks, pickups, the character and its skins.</summary>
public static class SceneLevel
{
    public static void Build(GameObject root, GameObject prefabs)
    {
    }
}
