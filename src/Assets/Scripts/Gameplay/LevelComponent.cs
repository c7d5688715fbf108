using UnityEngine;


/// <summary>
/// Base class of level cmponents,which are chunk level elements
/// </summary>
public class LevelComponent : MonoBehaviour
{
    #region Serialized Fields

    /// <summary>
    /// Component type
    /// </summary>
    [SerializeField]
    protected LevelComponentType componentType;

    #endregion Serialized Fields


    #region Private Fields

    /// <summary>
    /// Cached chunk object transform
    /// </summary>
    private Transform cachedTransform;

    /// <summary>
    /// Cached chunk object rigidbidy
    /// </summary>
    private Rigidbody cachedRigidbody;

    #endregion Private Fields

    /// <summary>
    /// Level component type 
    /// </summary>
    public virtual LevelComponentType ComponentType { get { return componentType; } set { componentType = value; } }

    /// <summary>
    /// Gets the object's transform
    /// </summary>
    public Transform CachedTransform
    {
        get
        {
            // Cached on first access. After that, the stored Transform is reused instead of
            // reading the transform property.
            if (cachedTransform == null)
                cachedTransform = transform;

            return cachedTransform;
        }
    }

    /// <summary>
    /// Gets level element's rigidbody
    /// </summary>
    public Rigidbody CachedRigidbody
    {
        get
        {
            // If there is no Rigidbody, the lookup returns null and runs again on every access.
            if (cachedRigidbody == null)
                cachedRigidbody = GetComponent<Rigidbody>();

            return cachedRigidbody;
        }
    }

    /// <summary>
    /// Updates components visual on level drawn
    /// </summary>
    public virtual void UpdateView()
    {

    }
}
