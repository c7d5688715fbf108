using UnityEngine;

/// <summary>
/// Base class of the scene's managers: one instance of T, reachable through Instance.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Private Fields

    private static T instance;

    #endregion Private Fields

    #region Properties

    /// <summary>
    /// The scene's instance. Found in the scene when its Awake has not run yet
    /// (managers read each other in Awake); created on a new GameObject when the scene has none.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (InstanceIfExist == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The scene's instance, or null when there is none.
    /// </summary>
    public static T InstanceIfExist
    {
        get
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
            }
            return instance;
        }
    }

    #endregion Properties

    #region Unity Methods

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    #endregion Unity Methods
}
