using System.Collections.Generic;
using System.Diagnostics;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class GenericExtensions
    {
        /// <summary>
        /// True when the value equals its type's default; as a one-argument extension it does not
        /// override object.Equals.
        /// </summary>
        public static bool Equals<T>(this T obj)
        {
            return EqualityComparer<T>.Default.Equals(obj, default(T));
        }

        /// <summary>
        /// True when the value is not its type's default: not null, and for a struct such as a
        /// KeyValuePair that FirstOrDefault returns on no match, not the empty value.
        /// </summary>
        public static bool NotNull<T>(this T obj)
        {
            return !EqualityComparer<T>.Default.Equals(obj, default(T));
        }
    }
}
