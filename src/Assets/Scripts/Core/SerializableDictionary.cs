using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A key and its value, as one serialized entry of a SerializableDictionary.
/// </summary>
[Serializable]
public class SerializablePair<TKey, TValue>
{
    public TKey Key;
    public TValue Value;
}

/// <summary>
/// A dictionary serialized as a list of pairs; looked up by key.
/// </summary>
[Serializable]
public class SerializableDictionary<TPair, TKey, TValue> where TPair : SerializablePair<TKey, TValue>
{
    [SerializeField]
    private List<TPair> pairs = new List<TPair>();

    private Dictionary<TKey, TValue> dictionary;

    public bool TryGetValue(TKey key, out TValue value)
    {
        if (dictionary == null)
        {
            dictionary = new Dictionary<TKey, TValue>();
            if (pairs != null)
            {
                foreach (TPair pair in pairs)
                {
                    if (pair != null && pair.Key != null)
                    {
                        dictionary[pair.Key] = pair.Value;
                    }
                }
            }
        }
        return dictionary.TryGetValue(key, out value);
    }
}
