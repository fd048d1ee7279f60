/*
 * Each public check reduces its argument to one condition and passes the name to Throw, which is
 * the only place an exception is built. The overloads without isProperty pass false, so they throw
 * ArgumentNullException even for an empty string, an empty Guid or an empty collection.
 */
using System;
using System.Collections;
using System.Globalization;

namespace NorbeVex.Library
{
    /// <summary>
    /// Argument checks. A check of an argument throws ArgumentNullException; a check of a member of
    /// an argument (isProperty set) throws ArgumentException naming that member.
    /// </summary>
    public static class Guard
    {
        public static void Null(string name, object value)
        {
            Null(name, value, false);
        }

        public static void Null(string name, object value, bool isProperty)
        {
            if (value == null)
            {
                Throw(name, isProperty);
            }
        }

        public static void NullOrEmpty(string name, string value)
        {
            NullOrEmpty(name, value, false);
        }

        public static void NullOrEmpty(string name, string value, bool isProperty)
        {
            if (string.IsNullOrEmpty(value))
            {
                Throw(name, isProperty);
            }
        }

        /// <summary>
        /// Checks a Guid, given as a Guid or as its text: null, empty or Guid.Empty is refused.
        /// </summary>
        public static void NullGuid(string name, object value)
        {
            NullGuid(name, value, false);
        }

        public static void NullGuid(string name, object value, bool isProperty)
        {
            Guid guid;
            // A Guid is used as it is; anything else goes through its invariant text, so null or
            // unparsable text such as "abc" counts as Guid.Empty and is refused.
            if (value is Guid)
            {
                guid = (Guid)value;
            }
            else if (value == null || !Guid.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out guid))
            {
                guid = Guid.Empty;
            }

            if (guid == Guid.Empty)
            {
                Throw(name, isProperty);
            }
        }

        public static void NullOrEmptyEnumerable(string name, IEnumerable value)
        {
            NullOrEmptyEnumerable(name, value, false);
        }

        public static void NullOrEmptyEnumerable(string name, IEnumerable value, bool isProperty)
        {
            // MoveNext reads at most the first element, so a lazily built sequence runs only up to
            // that element; a collection whose enumerator yields nothing is refused.
            if (value == null || !value.GetEnumerator().MoveNext())
            {
                Throw(name, isProperty);
            }
        }

        public static void NullOrEmptyEnumerable<T>(string name, System.Collections.Generic.IEnumerable<T> value)
        {
            // IEnumerable<T> derives from IEnumerable, so the cast always succeeds and a null
            // argument stays null for the check.
            NullOrEmptyEnumerable(name, (IEnumerable)value, false);
        }

        public static void NullOrEmptyEnumerable<T>(string name, System.Collections.Generic.IEnumerable<T> value, bool isProperty)
        {
            NullOrEmptyEnumerable(name, (IEnumerable)value, isProperty);
        }

        public static void NullOrEmtpyDictionary(string name, IDictionary value, bool isProperty)
        {
            if (value == null || value.Count == 0)
            {
                Throw(name, isProperty);
            }
        }

        public static void NullOrEmtpyDictionary<TKey, TValue>(string name, System.Collections.Generic.IDictionary<TKey, TValue> value)
        {
            // Only Count is checked, so a dictionary with keys counts as filled even when every
            // value is null.
            if (value == null || value.Count == 0)
            {
                Throw(name, false);
            }
        }

        private static void Throw(string name, bool isProperty)
        {
            if (isProperty)
            {
                // ParamName is set to name as well; for a name "Tenant.Name" the message reads
                // "Tenant.Name cannot be null or empty.".
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} cannot be null or empty.", name), name);
            }

            throw new ArgumentNullException(name);
        }
    }
}
