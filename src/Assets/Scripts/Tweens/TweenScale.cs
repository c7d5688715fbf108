using UnityEngine;

/// <summary>
/// Scales the object from beginScale to endScale.
/// </summary>
public class TweenScale : UITweener
{
    public Vector3 beginScale = Vector3.one;
    public Vector3 endScale = Vector3.one;

    protected override void Sample(float t)
    {
        transform.localScale = Vector3.Lerp(beginScale, endScale, t);
    }

    /// <summary>
    /// Scales go from its scale to scale in duration seconds.
    /// </summary>
    public static TweenScale SetScale(GameObject go, Vector3 scale, float duration)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.beginScale = go.transform.localScale;
        tween.endScale = scale;
        return tween;
    }
}
