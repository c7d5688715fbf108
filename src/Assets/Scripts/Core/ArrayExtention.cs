// The game calls RandomObject both with and without "using ArrayExtentions;".
global using ArrayExtentions;

using System.Collections.Generic;

namespace ArrayExtentions
{
    /// <summary>
    /// Random picks from lists and arrays (UnityEngine.Random).
    /// </summary>
    public static class ArrayExtention
    {
        /// <summary>
        /// A random item of list; default(T) when it is empty.
        /// </summary>
        public static T RandomObject<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
