/*
 * Keeps request state in a dictionary owned by this instance, for code running outside HTTP and
 * WCF. Add overwrites a value stored under the same key, and Get returns default(T) for a missing
 * key.
 */
using System.Collections.Generic;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// State storage for non Web based applications.
    /// </summary>
    class TempRequestState : IRequestState
    {
        private Dictionary<object, object> Items = new Dictionary<object, object>();

        public T Get<T>(object key)
        {
            // The cast throws if the stored value cannot be converted to T.
            if (Items.ContainsKey(key))
                return (T)Items[key];
            return default(T);
        }

        public void Add(object key, object value)
        {
            if (!Items.ContainsKey(key))
                Items.Add(key, value);
            else
                Items[key] = value;
        }

        public void Remove(object key)
        {
            if (Items.ContainsKey(key))
                Items.Remove(key);
        }

        public void Clear()
        {
            // Unlike the HTTP and WCF stores, this one empties its own dictionary.
            Items.Clear();
        }

    }
}
