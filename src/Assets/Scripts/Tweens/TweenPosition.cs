using UnityEngine;

/// <summary>
/// Moves the object's local position from beginPosition to endPosition.
/// </summary>
public class TweenPosition : UITweener
{
    public Vector3 beginPosition;
    public Vector3 endPosition;

    protected override void Sample(float t)
    {
        transform.localPosition = Vector3.Lerp(beginPosition, endPosition, t);
    }

    /// <summary>
    /// Moves go from where it is to position in duration seconds.
    /// </summary>
    public static TweenPosition SetPosition(GameObject go, Vector3 position, float duration)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.beginPosition = go.transform.localPosition;
        tween.endPosition = position;
        return tween;
    }
}
