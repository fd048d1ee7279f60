/*
 * Keeps a per-thread key/value store that is reached through Add, Get, Contains and Remove. Of the
 * interface methods, the session-context pair does nothing (the getter always returns null), and
 * the app and request pairs throw NotImplementedException.
 */
using System;
using System.Collections.Generic;

namespace NorbeVex.Library
{
    public class QuartzContextProvider : IGlobalContextProvider
    {
        /// <summary>
        /// ThreadStatic gives each thread its own dictionary, so values added on one thread are
        /// invisible on every other thread.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, object> _context;

        public object GetSessionContextValue(string key)
        {
            return null;
        }
        public void SetSessionContextValue(string key, object value)
        {
        }
        public object GetAppContextValue(string key)
        {
            throw new NotImplementedException();
        }
        public void SetAppContextValue(string key, object value)
        {
            throw new NotImplementedException();
        }

        public object GetRequestContextValue(string key)
        {
            throw new NotImplementedException();
        }
        public void SetRequestConetxtValue(string key, object value)
        {
            throw new NotImplementedException();
        }

        private Dictionary<string, object> Context
        {
            get
            {
                // Created lazily because a ThreadStatic field starts out null on each thread that
                // touches it.
                if (_context == null)
                {
                    _context = new Dictionary<string, object>();
                }

                return _context;
            }
        }

        public void Add(string key, object value)
        {
            // Overwrites an existing key rather than letting Dictionary.Add throw on a duplicate.
            if (this.Context.ContainsKey(key))
            {
                this.Context[key] = value;
                return;
            }
            this.Context.Add(key, value);
        }

        public object Get(string key)
        {
            // A missing key and a stored null both return null; use Contains to tell them apart.
            return !this.Context.ContainsKey(key) ? null : this.Context[key];
        }

        public bool Contains(string key)
        {
            return this.Context.ContainsKey(key);
        }

        public void Remove(string key)
        {
            if (this.Context.ContainsKey(key))
            {
                this.Context.Remove(key);
                return;
            }
        }
    }
}
