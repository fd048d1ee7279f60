/*
 * Provides a string-keyed dictionary base class that wraps a protected Dictionary and exposes it
 * in two ways: through lenient public members and through strict explicit IDictionary members. The
 * public indexer and the typed getters return defaults for missing keys, while the explicit
 * interface indexer lets KeyNotFoundException escape. Every GetX helper reads through the lenient
 * indexer, turns the stored value into text with ToString and parses that text, so its result
 * depends on the value's string form. Subclasses reach the storage directly through Dict.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Utils
{
    public abstract class CacheBase<T> : IDictionary<string, T>
    {
        /// <summary>
        /// Single backing store shared by the public members and the explicit interface members
        /// alike.
        /// </summary>
        protected Dictionary<string, T> Dict = new Dictionary<string, T>();

        public void Add(string key)
        {
            // Stores default(T), which is null for reference types; like the two-argument Add, it
            // throws ArgumentException when the key already exists.
            Add(key, default(T));
        }

        public void Add(string key, T value)
        {
            Dict.Add(key, value);
        }

        public void Clear()
        {
            Dict.Clear();
        }

        /// <summary>
        /// A missing key makes Dict[key] throw, and the catch returns default(T) instead, so
        /// callers cannot tell a missing key from a stored default; the typed getters below rely on
        /// this.
        /// </summary>
        public virtual T this[string key]
        {
            get
            {
                try
                {
                    return Dict[key];
                }
                catch
                {
                    return default(T);
                }
            }

            set
            {
                // Inserts or overwrites, so unlike Add this never fails on a duplicate key.
                if (Dict.ContainsKey(key))
                {
                    Dict[key] = value;
                }
                else
                {
                    Dict.Add(key, value);
                }
            }
        }

        public IList<string> Keys
        {
            // Returns a new list copied from the keys, so callers may change the cache while
            // looping over it.
            get { return new List<string>(Dict.Keys); }
        }

        public IEnumerable<T> Items
        {
            get
            {
                // Lazy, so changing Dict before the caller finishes enumerating makes the
                // dictionary enumerator throw InvalidOperationException.
                foreach (string s in Dict.Keys)
                    yield return Dict[s];
            }
        }

        public decimal GetDecimal(string key)
        {
            object o = this[key];
            // A missing key gives zero; otherwise the text is parsed with the current culture, so
            // "2.5" reads as 2.5 where the decimal separator is a dot, and unparsable text throws
            // FormatException.
            return o != null ? decimal.Parse(o.ToString()) : decimal.Zero;
        }

        public int GetInt(string key)
        {
            object o = this[key];
            return o != null ? int.Parse(o.ToString()) : 0;
        }

        public bool GetBool(string key)
        {
            object o = this[key];
            // Only "true" or "false" in any casing parse; other text such as "1" throws
            // FormatException.
            return o != null ? bool.Parse(o.ToString()) : false;
        }

        public string GetString(string key)
        {
            object o = this[key];
            return o != null ? o.ToString() : string.Empty;
        }

        public System.DateTime? GetDate(string key)
        {
            object o = this[key];
            if (o != null)
            {
                string s = o.ToString();
                System.DateTime? dt = null;
                // Blank or whitespace-only text yields null rather than a parse error; other text
                // is parsed with invariant culture, independent of the thread's culture.
                if (s.IsValid())
                {
                    dt = System.DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                }
                return dt;
            }
            return null;
        }

        public S GetEnum<S>(string key)
        {
            object o = this[key];
            // Case-insensitive, so "active" parses to a member named Active; a missing key yields
            // default(S), the enum's 0 value.
            return o != null ? (S)System.Enum.Parse(typeof(S), o.ToString(), true) : default(S);
        }

        #region IDictionary<string,T> Members


        public bool ContainsKey(string key)
        {
            return Dict.ContainsKey(key);
        }

        System.Collections.Generic.ICollection<string> IDictionary<string, T>.Keys
        {
            get { return Dict.Keys; }
        }

        public bool Remove(string key)
        {
            return Dict.Remove(key);
        }

        bool IDictionary<string, T>.TryGetValue(string key, out T value)
        {
            return Dict.TryGetValue(key, out value);
        }

        System.Collections.Generic.ICollection<T> IDictionary<string, T>.Values
        {
            get { return Dict.Values; }
        }

        T IDictionary<string, T>.this[string key]
        {
            // Unlike the public indexer, this one throws KeyNotFoundException for a missing key.
            get { return Dict[key]; }
            set { Dict[key] = value; }
        }

        #endregion

        #region ICollection<KeyValuePair<string,T>> Members

        void System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, T>>.Add(System.Collections.Generic.KeyValuePair<string, T> item)
        {
            Dict.Add(item.Key, item.Value);
        }

        void System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, T>>.Clear()
        {
            Dict.Clear();
        }

        bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, T>>.Contains(System.Collections.Generic.KeyValuePair<string, T> item)
        {
            return Dict.Contains(item);
        }

        void System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, T>>.CopyTo(System.Collections.Generic.KeyValuePair<string, T>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, T>>)Dict).CopyTo(array, arrayIndex);
        }

        int System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, T>>.Count
        {
            get { return Dict.Count; }
        }

        bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, T>>.IsReadOnly
        {
            get { return false; }
        }

        bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, T>>.Remove(System.Collections.Generic.KeyValuePair<string, T> item)
        {
            return Dict.Remove(item.Key);
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,T>> Members

        IEnumerator<KeyValuePair<string, T>> IEnumerable<KeyValuePair<string, T>>.GetEnumerator()
        {
            return Dict.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Dict.GetEnumerator();
        }

        #endregion
    }
}
