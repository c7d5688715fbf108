using System;

/// <summary>
/// A tween the game can jump to its ends and be told when it finishes.
/// </summary>
public interface ITweener
{
    void SetBeginStateImmediately();
    void SetEndStateImmediately();
    void AddOnFinishedDelegate(Action<ITweener> onFinished);
    void RemoveOnFinishedDelegate(Action<ITweener> onFinished);
}
