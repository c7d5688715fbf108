using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ObjectPool per prefab. Objects waiting in a pool are kept under this object.
/// </summary>
public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
    private readonly Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();

    public ObjectPool PoolForObject(GameObject prefab)
    {
        ObjectPool pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new ObjectPool(prefab);
            pools.Add(prefab, pool);
        }
        return pool;
    }
}
