/*
 * Makes an existing list hold the same items as a List or array without replacing the list
 * instance. Surplus items are removed from the end, missing ones are appended, and then every
 * index is assigned from the target. A null source does nothing, and a null or empty target clears
 * the list. Example: source [a,b,c,d] with target [x,y] loses indices 3 and 2, then becomes [x,y].
 */
using System.Collections.Generic;

namespace DaldeDor.UI.Extensions
{
    public static class IListMethods
    {
        public static void Update<T>(this IList<T>? source, List<T>? target)
        {
            if (source == null)
                return;

            if (target == null || target.Count == 0)
            {
                source.Clear();
                return;
            }

            if (source.Count > target.Count)
            {
                // Removing from the end keeps the remaining indices valid.
                for (int i = source.Count - 1; i >= target.Count; i--)
                {
                    source.RemoveAt(i);
                }
            }
            if (source.Count < target.Count)
            {
                for (int i = source.Count; i < target.Count; i++)
                {
                    source.Add(target[i]);
                }
            }
            // Items appended above are assigned again here with the same value.
            for (int i = 0; i < source.Count; i++)
            {
                source[i] = target[i];
            }
        }

        public static void Update<T>(this IList<T>? source, T[]? target)
        {
            if (source == null)
                return;

            if (target == null || target.Length == 0)
            {
                source.Clear();
                return;
            }

            if (source.Count > target.Length)
            {
                for (int i = source.Count - 1; i >= target.Length; i--)
                {
                    source.RemoveAt(i);
                }
            }
            if (source.Count < target.Length)
            {
                for (int i = source.Count; i < target.Length; i++)
                {
                    source.Add(target[i]);
                }
            }
            for (int i = 0; i < source.Count; i++)
            {
                source[i] = target[i];
            }
        }
    }
}
