using System;
using UnityEngine;

/// <summary>
/// Links a character type with its skin prefab and its death effect (set on SkinSwitcher in the scene).
/// </summary>
[Serializable]
public class CharacterSkinData
{
    public CharacterType characterType;
    public GameObject characterSkinPrefab;
    public GameObject characterDeathFX;
}
