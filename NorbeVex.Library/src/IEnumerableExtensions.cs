/*
 * Small LINQ-style helpers that build a name not yet present in a set, run an action per item,
 * join non-null items, and lazily add an item at either end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NorbeVex.Library
{
    [DebuggerStepThrough]
    internal static class IEnumerableExtensions
    {
        public static string Uniquify(this IEnumerable<string> inputStrings, string targetString)
        {
            string uniqueString = targetString;
            int i = 0;

            //Ensure unuiqe string by adding number to the end of the target srtring
            while (inputStrings.Any(n => string.Equals(n, uniqueString, StringComparison.Ordinal)))
            {
                // Suffixes count up from 1: with inputs "a" and "a1" and target "a", the loop
                // tries "a1" and then returns "a2". Each test re-enumerates inputStrings.
                uniqueString = targetString + ++i;
            }
            return uniqueString;
        }

        public static void Each<T>(this IEnumerable<T> ts, Action<T, int> action)
        {
            int i = 0;
            foreach (var t in ts)
            {
                action(t, i++);
            }
        }

        public static void Each<T>(this IEnumerable<T> ts, Action<T> action)
        {
            foreach (var t in ts)
            {
                action(t);
            }
        }

        /// <summary>
        /// The value returned by action is discarded, so a Func can be passed where only the side
        /// effect matters.
        /// </summary>
        public static void Each<T,S>(this IEnumerable<T> ts, Func<T, S> action)
        {
            foreach (var t in ts)
            {
                action(t);
            }
        }

        public static string Join<T>(this IEnumerable<T> ts, Func<T, string> selector = null, string separator = ", ")
        {
            selector = selector ?? (t => t.ToString());
            // Null items are dropped before selector runs, so the default ToString selector never
            // sees null.
            return string.Join(separator, ts.Where(t=>t!=null).Select(selector));
        }

        public static IEnumerable<TSource> Prepend<TSource>(this IEnumerable<TSource> source, TSource value)
        {
            // Iterator method: nothing runs until enumeration, and source is read again on each
            // enumeration.
            yield return value;
            foreach (var item in source)
                yield return item;
        }

        public static IEnumerable<TSource> Append<TSource>(this IEnumerable<TSource> source, TSource value)
        {
            foreach (var item in source)
                yield return item;
            yield return value;
        }
    }
}
