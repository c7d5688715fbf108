using UnityEngine;

/// <summary>
/// Turns the object from the Euler angles beginRotation to endRotation (local rotation).
/// </summary>
public class TweenRotation : UITweener
{
    public Vector3 beginRotation;
    public Vector3 endRotation;

    protected override void Sample(float t)
    {
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(beginRotation, endRotation, t));
    }

    /// <summary>
    /// Turns go from its angles to eulerAngles in duration seconds.
    /// </summary>
    public static TweenRotation SetRatation(GameObject go, Vector3 eulerAngles, float duration)
    {
        TweenRotation tween = Begin<TweenRotation>(go, duration);
        tween.beginRotation = go.transform.localEulerAngles;
        tween.endRotation = eulerAngles;
        return tween;
    }
}
