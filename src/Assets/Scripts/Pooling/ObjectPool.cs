using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of one prefab, reused: Pop hands one out (a new copy when none is waiting), Push takes it back deactivated.
/// </summary>
public class ObjectPool
{
    #region Private Fields

    private readonly GameObject prefab;
    private readonly Stack<GameObject> waiting = new Stack<GameObject>();

    #endregion Private Fields

    public ObjectPool(GameObject prefab)
    {
        this.prefab = prefab;
    }

    #region Public Methods

    /// <summary>
    /// An object of the pool, activated after preAction ran on it. A new copy keeps the prefab's name.
    /// </summary>
    public GameObject Pop(Action<GameObject> preAction, bool active = true)
    {
        GameObject item = null;
        while (item == null && waiting.Count > 0)
        {
            // Skips objects destroyed while they waited.
            item = waiting.Pop();
        }

        if (item == null)
        {
            item = UnityEngine.Object.Instantiate(prefab);
            item.name = prefab.name;
            PoolableObjectInfo info = item.GetComponent<PoolableObjectInfo>();
            if (info == null)
            {
                info = item.AddComponent<PoolableObjectInfo>();
            }
            info.Pool = this;
        }

        if (preAction != null)
        {
            preAction(item);
        }
        item.SetActive(active);

        foreach (IPoolCallback callback in Callbacks(item))
        {
            callback.OnPop();
        }
        return item;
    }

    /// <summary>
    /// Takes item back: deactivated and kept under parent until the next Pop.
    /// </summary>
    public void Push(GameObject item, Transform parent)
    {
        if (item == null || waiting.Contains(item))
        {
            return;
        }

        foreach (IPoolCallback callback in Callbacks(item))
        {
            callback.OnPush();
        }
        item.SetActive(false);
        item.transform.SetParent(parent);
        waiting.Push(item);
    }

    #endregion Public Methods

    /// <summary>
    /// The components of item and its children that implement IPoolCallback.
    /// </summary>
    public static List<IPoolCallback> Callbacks(GameObject item)
    {
        List<IPoolCallback> callbacks = new List<IPoolCallback>();
        foreach (MonoBehaviour behaviour in item.GetComponentsInChildren<MonoBehaviour>(true))
        {
            IPoolCallback callback = behaviour as IPoolCallback;
            if (callback != null)
            {
                callbacks.Add(callback);
            }
        }
        return callbacks;
    }
}
