using UnityEngine;

/// <summary>
/// The game's log calls, forwarded to Unity's console.
/// </summary>
public static class CustomDebug
{
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
