/*
 * Null-or-empty tests for dictionaries, lists and arrays. Extension calls do not dereference their
 * receiver, so x.IsNullOrEmpty() is safe to call when x is null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T, U>(this IDictionary<T, U> input)
        {
            return input == null || input.Count < 1;
        }

        public static bool IsNullOrEmpty<T>(this List<T> input)
        {
            return input == null || input.Count < 1;
        }

        public static bool IsNullOrEmpty<T>(this T[] input)
        {
            return input == null || input.Length < 1;
        }
    }
}
