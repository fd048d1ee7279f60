/*
 * Declares a typed cache keyed by string. Entries can take an absolute expiry and can be read,
 * checked, updated, removed, or cleared together through Flush.
 */
using System;

namespace NorbeVex.AuthServer.Core.Contracts
{
    public interface ICacheStore
    {
        void Add<T>(string key, T value);
        void Add<T>(string key, T value, DateTime expiryTime);
        T Get<T>(string key);
        void Remove(string key);
        void Flush();
        bool Contains(string key);
        void Update<T>(string key, T value);
    }
}
