using UnityEngine;

/// <summary>
/// A link to an asset of the game; subclasses name the asset's type.
/// </summary>
public abstract class AssetLink
{
    public Object Asset { get; private set; }

    public AssetLink(Object asset)
    {
        Asset = asset;
    }

    public abstract System.Type type { get; }
}
