/// <summary>
/// Null test that also treats a destroyed Unity object as null.
/// </summary>
public static class ObjectExtension
{
    public static bool IsNull(this object obj)
    {
        UnityEngine.Object unityObject = obj as UnityEngine.Object;
        if (unityObject is not null)
        {
            return unityObject == null;
        }
        return obj == null;
    }
}
