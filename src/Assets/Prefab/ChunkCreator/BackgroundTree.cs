/*
 * Moves a pooled background tree linearly from a start to an end position with a tween that
 * follows time scale. When the tween finishes, it unhooks the callback, destroys the tween
 * component and returns the object to the pool.
 */
using UnityEngine;

public class BackgroundTree : LevelComponent
{
    private TweenPosition tweenPos;

    public void Initialize(Vector3 startPosition, Vector3 endPos, float moveDelay, Transform parent)
    {
        CachedTransform.position = startPosition;
        tweenPos = TweenPosition.SetPosition(gameObject, endPos, moveDelay);
        if (tweenPos != null)
        {
            tweenPos.ignoreTimeScale = false;
            tweenPos.method = Method.Linear;
            tweenPos.AddOnFinishedDelegate(DestroyObject);
        }
        // Parenting comes after positioning, and assigning Transform.parent keeps the world
        // position just set.
        CachedTransform.parent = parent;
    }

    private void DestroyObject(ITweener tw)
    {
        if (tweenPos != null)
        {
            tweenPos.RemoveOnFinishedDelegate(DestroyObject);
            Destroy(tweenPos);
        }
        ObjectPoolHelper.ReturnToPool(gameObject);
    }
}
