/*
 * Shows one random cloud variant and tweens the object linearly toward an end position from
 * wherever it stands. Unlike BackgroundTree, finishing the tween destroys the GameObject the tween
 * is on instead of pooling it.
 */
using UnityEngine;

public class Cloud : LevelComponent
{
    [SerializeField]
    private GameObject[] clouds;
    private TweenPosition tweenPos;

    private TweenPosition TweenPos
    {
        get
        {
            return tweenPos;
        }
    }

    public void Initialize(Vector3 endPos, float moveDelay, Transform parent)
    {
        // The integer Random.Range excludes 3, giving 0 to 2, so clouds must hold at least three
        // entries.
        var index = Random.Range(0, 3);

        for (int i = 0; i < 3; i++)
        {
            clouds[i].SetActive(i == index);
        }

        tweenPos = TweenPosition.SetPosition(gameObject, endPos, moveDelay);
        if (tweenPos != null)
        {
            tweenPos.ignoreTimeScale = false;
            tweenPos.method = Method.Linear;
            tweenPos.AddOnFinishedDelegate(DestroyObject);
        }
        CachedTransform.parent = parent;
    }

    private void DestroyObject(ITweener tw)
    {
        if (tweenPos != null)
        {
            tweenPos.RemoveOnFinishedDelegate(DestroyObject);
        }
        Destroy(tweenPos.gameObject);
    }
}
