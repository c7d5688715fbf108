using UnityEngine;

/// <summary>
/// A link to an asset of the game; subclasses name the asset's type.
/// </summary>
public abstract class AssetLink
{
    // Nothing in the game reads the linked asset back, so it is not kept.
    protected AssetLink(Object asset)
    {
    }

    public abstract System.Type type { get; }
}
