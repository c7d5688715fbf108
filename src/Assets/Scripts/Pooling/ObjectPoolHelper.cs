using System;
using UnityEngine;

/// <summary>
/// Clone a prefab through its pool and return clones to it.
/// </summary>
public static class ObjectPoolHelper
{
    /// <summary>
    /// A copy of prefab from its pool (named as the prefab), set up by preAction before it is activated.
    /// </summary>
    public static GameObject Clone(GameObject prefab, bool active, Action<GameObject> preAction)
    {
        GameObject clone = SingletonMonoBehaviour<PoolManager>.Instance.PoolForObject(prefab).Pop(preAction, active);
        foreach (IPoolCallback callback in ObjectPool.Callbacks(clone))
        {
            callback.OnCreateFromPool();
        }
        return clone;
    }

    /// <summary>
    /// Puts obj back into the pool it came from; an object from no pool is destroyed.
    /// </summary>
    public static void ReturnToPool(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        PoolableObjectInfo info = obj.GetComponent<PoolableObjectInfo>();
        if (info == null || info.Pool == null)
        {
            UnityEngine.Object.Destroy(obj);
            return;
        }

        foreach (IPoolCallback callback in ObjectPool.Callbacks(obj))
        {
            callback.OnReturnToPool();
        }
        info.Pool.Push(obj, SingletonMonoBehaviour<PoolManager>.Instance.transform);
    }
}
