/*
 * Static facade over the ICacheStore resolved from the service locator when the class is first
 * used; every method forwards straight to that store, so expiry, update and flush behaviour are
 * the store's own.
 */
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.Library;
using System;

namespace NorbeVex.AuthServer.Core.Factories
{
    public static class CacheFactory
    {
        private static ICacheStore _store;
        static CacheFactory()
        {
            _store = ServiceLocator.Resolve<ICacheStore>();
        }
        public static void Add<T>(string key, T value)
        {
            _store.Add(key, value);
        }
        public static void Add<T>(string key, T value, DateTime expiryTime)
        {
            _store.Add(key, value, expiryTime);
        }
        public static void Update<T>(string key, T value)
        {
            _store.Update(key, value);
        }
        public static T Get<T>(string key)
        {
            return _store.Get<T>(key);
        }
        public static void Flush()
        {
            _store.Flush();
        }
        public static bool Contains(string key)
        {
            return _store.Contains(key);
        }
    }
}
