using System.Collections.Generic;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Extension class to Dictionary 
    /// </summary>
    public static class DictionaryExtensions
    {

        /// <summary>
        /// Add item only if it doesn't exits in the dictionary.
        /// </summary>
        public static void AddIfNotExist<T, U>(this Dictionary<T, U> collection, T key, U value)
        {
            // Keeps the first value stored for a key; a later call with the same key is ignored
            // rather than throwing as Dictionary.Add would.
            if (!collection.ContainsKey(key))
                collection.Add(key, value);
        }

        /// <summary>
        /// If the key already exits, the value stored against the same key will be replaced. 
        /// </summary>
        public static void AddOrReplace<T, U>(this Dictionary<T, U> collection, T key, U value)
        {

            if (!collection.ContainsKey(key))
            {
                collection.Add(key, value);
            }
            else
            {
                // The indexer setter alone would add a missing key too; both branches end with the
                // key mapped to the new value.
                collection[key] = value;
            }
        }

        /// <summary>
        /// Returns the value stored against the key if exists else returns the default value.
        /// </summary>
        public static U TryGetValue<T, U>(this Dictionary<T, U> collection, T key)
        {
            if (collection.ContainsKey(key))
            {
                return collection[key];
            }

            // A stored null and an absent key both come back as default(U), so callers cannot tell
            // them apart.
            return default(U);
        }
    }
}
