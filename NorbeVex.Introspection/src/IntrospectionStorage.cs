/*
 * Keeps a dictionary in RequestStorage under this instance's name, made on first use and reached
 * through Items on every call.
 */
using System.Collections.Generic;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// A dictionary kept in the request store under a name, so each request sees its own entries.
    /// </summary>
    class IntrospectionStorage<TKey, TValue>
    {
        private readonly string name;

        public IntrospectionStorage(string name)
        {
            this.name = name;
        }

        private Dictionary<TKey, TValue> Items
        {
            get
            {
                // With nothing yet stored under the name, an empty dictionary is made and added,
                // so later calls get that same instance.
                var items = RequestStorage.Get<Dictionary<TKey, TValue>>(this.name);
                if (items == null)
                {
                    items = new Dictionary<TKey, TValue>();
                    RequestStorage.Add(this.name, items);
                }

                return items;
            }
        }

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException; ContainsKey tells first.
            get { return this.Items[key]; }
        }

        public ICollection<TValue> Values
        {
            get { return this.Items.Values; }
        }

        public void Add(TKey key, TValue value)
        {
            // Assigns through the indexer, so a duplicate key replaces the old value instead of
            // throwing.
            this.Items[key] = value;
        }

        public bool ContainsKey(TKey key)
        {
            return this.Items.ContainsKey(key);
        }
    }
}
