/*
 * Adds IsNullOrEmpty extension methods so a list or a string can be tested in one call.
 */
using System;
using System.Collections.Generic;

namespace MelneTix.Core.Utils
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            // The null test runs first, so calling this on a null list returns true instead of
            // throwing.
            return (list == null || list.Count == 0);
        }

        public static bool IsNullOrEmpty(this String s)
        {
            return string.IsNullOrEmpty(s);
        }
    }
}
