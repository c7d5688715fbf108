using System;
using UnityEngine;

/// <summary>
/// Decides when random background stuff (RootRandomStuff) may show up again.
/// </summary>
public class RandomStuffManager : SingletonMonoBehaviour<RandomStuffManager>
{
    #region Serialized Fields

    /// <summary>
    /// Minimal time in seconds between two appearances of random stuff
    /// </summary>
    [SerializeField]
    private float secondsBetweenStuff = 30f;

    #endregion Serialized Fields

    #region Properties

    /// <summary>
    /// Date of the last appearance of random stuff
    /// </summary>
    public DateTime LastStuffShowTime { get; set; }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Tells whether stuff of the given type may show up now.
    /// </summary>
    public bool IsAvailableRandomStuff(RandomStuffType type)
    {
        if (type == RandomStuffType.None)
        {
            return false;
        }

        return (SingletonMonoBehaviour<GameManager>.Instance.Date - LastStuffShowTime).TotalSeconds >= secondsBetweenStuff;
    }

    #endregion Public Methods
}
