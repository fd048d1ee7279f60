using Microsoft.Practices.EnterpriseLibrary.Caching;

namespace NorbeVex.Library
{
    using System;

    /// <summary>
    /// Provides a common ICacheItemRefreshAction implementation that allows user to programmically respond to any item refresh or expiry events
    /// </summary>
    [Serializable]
    public class GenericCacheRefreshAction : ICacheItemRefreshAction
    {
        /// <summary>
        /// Null until SetDelegate is called; it is not checked before use, so Refresh on an
        /// instance with no delegate set throws NullReferenceException.
        /// </summary>
        EventHandler<CacheRefreshActionEventArgs> _action;

        /// <summary>
        /// Sets the delegate function to execute
        /// </summary>
        /// <param name="action">Action delegate</param>
        public void SetDelegate(EventHandler<CacheRefreshActionEventArgs> action)
        {
            // Replaces any earlier delegate rather than combining with it, so only the last
            // handler set is invoked.
            _action = action;
        }

        /// <summary>
        /// Refresh item from cache
        /// </summary>
        /// <param name="removedKey">Removed key</param>
        /// <param name="expiredValue">Expired value</param>
        /// <param name="removalReason">Removal reason</param>
        public void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason)
        {
            // A fresh argument object is built per call, so a handler that keeps the args sees
            // only this removal.
            CacheRefreshActionEventArgs args = new CacheRefreshActionEventArgs();
            args.Key = removedKey;
            args.ExpiredValue = expiredValue;
            args.RemovalReason = removalReason;
            // Runs synchronously on the cache's calling thread; an exception from the handler
            // propagates out of Refresh.
            _action(this, args);
        }
    }

    /// <summary>
    /// Event argument for Cache refresh action
    /// </summary>
    public class CacheRefreshActionEventArgs : EventArgs
    {
        private string key;
        private object expiredValue;
        private CacheItemRemovedReason removalReason;

        /// <summary>
        /// Originating cache key
        /// </summary>
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        
        /// <summary>
        /// Expired object value
        /// </summary>
        public object ExpiredValue
        {
            get { return expiredValue; }
            set { expiredValue = value; }
        }
        
        /// <summary>
        /// Removed reason
        /// </summary>
        public CacheItemRemovedReason RemovalReason
        {
            get { return removalReason; }
            set { removalReason = value; }
        }
    }

}
