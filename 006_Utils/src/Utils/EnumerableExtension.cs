/*
 * Adds ForEach to any sequence, running the action on each item in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace Utils
{
    public static class EnumerableExtension
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
