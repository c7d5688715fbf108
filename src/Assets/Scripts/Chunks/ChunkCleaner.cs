using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every chunk the ChunkSpawner creates and removes the ones it no longer tracks
/// (the spawner only follows its current and its last chunk).
/// </summary>
public class ChunkCleaner : SingletonMonoBehaviour<ChunkCleaner>
{
    #region Fields

    /// <summary>
    /// Chunks created by the spawner, in creation order.
    /// </summary>
    public List<GameObject> chunks = new List<GameObject>();

    #endregion Fields

    #region Public Methods

    /// <summary>
    /// Destroys every chunk except the spawner's current and last one, returning their pooled parts to the pool.
    /// </summary>
    public void Clean()
    {
        ChunkSpawner spawner = SingletonMonoBehaviour<ChunkSpawner>.Instance;
        GameObject current = spawner != null && spawner.CurrentChunk != null ? spawner.CurrentChunk.gameObject : null;
        GameObject last = spawner != null && spawner.LastSpawnChunk != null ? spawner.LastSpawnChunk.gameObject : null;

        List<GameObject> kept = new List<GameObject>();

        foreach (GameObject chunkObject in chunks)
        {
            if (chunkObject == null)
            {
                continue;
            }

            if (chunkObject == current || chunkObject == last)
            {
                kept.Add(chunkObject);
                continue;
            }

            foreach (PoolableObjectInfo poolable in chunkObject.GetComponentsInChildren<PoolableObjectInfo>())
            {
                poolable.transform.localRotation = Quaternion.identity;
                ObjectPoolHelper.ReturnToPool(poolable.gameObject);
            }

            Chunk chunk = chunkObject.GetComponent<Chunk>();
            if (chunk != null)
            {
                foreach (ChunkPrefabLink link in chunk.PrefabLinks)
                {
                    link.Clear();
                }
            }

            Destroy(chunkObject);
        }

        chunks = kept;
    }

    #endregion Public Methods
}
