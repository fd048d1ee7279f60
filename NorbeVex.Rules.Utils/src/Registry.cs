using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// A key of a registry: two keys name the same entry when they are identical.
    /// </summary>
    public interface IIdentifier<T>
    {
        bool IsIdentical(T obj);
    }

    /// <summary>
    /// A registry key that is a plain name, compared without case.
    /// </summary>
    public class StringIdentifier : IIdentifier<StringIdentifier>
    {
        public string Value;

        public StringIdentifier(string value)
        {
            Value = value;
        }

        public static implicit operator StringIdentifier(string value)
        {
            return new StringIdentifier(value);
        }

        public bool IsIdentical(StringIdentifier obj)
        {
            return obj != null && Value.IsEqualTo(obj.Value);
        }

        public bool IsEqualTo(string value)
        {
            return Value.IsEqualTo(value);
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>
    /// Entries kept under keys that identify themselves (IIdentifier), looked up by key or by a
    /// filter on the keys.
    /// </summary>
    public interface IRegistry<TKey, TValue> where TKey : IIdentifier<TKey>
    {
        LogSession Log { get; set; }

        void Add(TKey key, TValue value);

        TValue Get(TKey key);

        TValue Get(Func<TKey, bool> filter);

        List<TValue> GetAll(Func<TKey, bool> filter);

        List<TValue> GetAllValues();

        List<TKey> GetAllKeys(Func<TKey, bool> filter);

        TValue this[TKey key] { get; }

        void DeleteAll(Func<TKey, bool> filter);
    }

    public class RegistryBase<TKey, TValue> : IRegistry<TKey, TValue> where TKey : IIdentifier<TKey>
    {
        /// <summary>
        /// Keys are matched through IsIdentical, so a key equal in content finds its entry.
        /// </summary>
        protected Dictionary<TKey, TValue> Dict = new Dictionary<TKey, TValue>(new IdentifierComparer());

        public LogSession Log { get; set; }

        /// <summary>
        /// A second entry under an identical key replaces the first.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            Dict[key] = value;
        }

        public TValue Get(TKey key)
        {
            TValue value;
            return Dict.TryGetValue(key, out value) ? value : default(TValue);
        }

        public TValue Get(Func<TKey, bool> filter)
        {
            return Dict.Where(p => filter(p.Key)).Select(p => p.Value).FirstOrDefault();
        }

        public List<TValue> GetAll(Func<TKey, bool> filter)
        {
            return Dict.Where(p => filter(p.Key)).Select(p => p.Value).ToList();
        }

        public List<TValue> GetAllValues()
        {
            return Dict.Values.ToList();
        }

        public List<TKey> GetAllKeys(Func<TKey, bool> filter)
        {
            return Dict.Keys.Where(filter).ToList();
        }

        /// <summary>
        /// The entry under the key, or the default when there is none.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return Get(key); }
        }

        public void DeleteAll(Func<TKey, bool> filter)
        {
            foreach (var key in Dict.Keys.Where(filter).ToList())
            {
                Dict.Remove(key);
            }
        }

        private class IdentifierComparer : IEqualityComparer<TKey>
        {
            public bool Equals(TKey x, TKey y)
            {
                return ReferenceEquals(x, y) || (x != null && y != null && x.IsIdentical(y));
            }

            public int GetHashCode(TKey obj)
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// A store of plug-ins: the classes of its assemblies that implement a given interface.
    /// </summary>
    public interface IPluginStore
    {
        LogSession Log { get; set; }

        PluginList<T> GetPlugins<T>();
    }
}
