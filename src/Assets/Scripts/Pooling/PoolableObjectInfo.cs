using UnityEngine;

/// <summary>
/// Put on every object a pool creates: remembers the pool the object goes back to.
/// </summary>
public class PoolableObjectInfo : MonoBehaviour
{
    public ObjectPool Pool { get; set; }
}
