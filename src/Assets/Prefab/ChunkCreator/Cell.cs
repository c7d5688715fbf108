/*
 * Places and rotates a pooled cell, sets its x velocity and reparents it. Update returns it to the
 * pool once its x drops below endPos.x, so xVelocity must be negative for it ever to return.
 */
using UnityEngine;

public class Cell : LevelComponent
{
    private Rigidbody body;
    private Vector3 endPosition;


    public void Initialize(Vector3 startPos, Vector3 endPos, Quaternion rotation, Transform parent, float xVelocity)
    {
        CachedTransform.position = startPos;
        CachedTransform.rotation = rotation;
        CachedRigidbody.velocity = new Vector3(xVelocity, 0, 0);
        endPosition = endPos;
        CachedTransform.parent = parent;
    }

    void Update()
    {
        if (CachedTransform.position.x < endPosition.x)
        {
            ObjectPoolHelper.ReturnToPool(gameObject);
        }
    }
}
