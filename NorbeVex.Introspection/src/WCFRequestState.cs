/*
 * Keeps per-operation state in a dictionary carried by an extension on the current WCF
 * OperationContext. The Items getter finds that extension, or creates and attaches it on first
 * use, so later calls in the same operation share one dictionary. OperationContext.Current must be
 * non-null, which the factory checks before choosing this store.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Wrapper class to store state information in an object.
    /// </summary>
    class CelloWCFIntrospectionExtension : IExtension<OperationContext>
    {
        public CelloWCFIntrospectionExtension()
        {
            State = new Dictionary<object, object>();
        }

        public IDictionary<object, object> State { get; private set; }

        /// <summary>
        /// Attach and Detach need no work because the dictionary lives inside the extension itself.
        /// </summary>
        public void Attach(OperationContext owner)
        {
        }

        public void Detach(OperationContext owner)
        {
        }
    }

    /// <summary>
    /// Per Request State store.
    /// </summary>
    class WCFRequestState : IRequestState
    {
        private static IDictionary<object, object> Items
        {
            get
            {
                // Find returns null until the first access in this operation adds the extension.
                CelloWCFIntrospectionExtension state = OperationContext.Current.Extensions.Find<CelloWCFIntrospectionExtension>();
                if (state == null)
                {
                    state = new CelloWCFIntrospectionExtension();
                    // The extension is attached before the dictionary is returned, so a value
                    // added through it is still there on the next lookup.
                    OperationContext.Current.Extensions.Add(state);
                }

                return state.State;
            }
        }

        /// <summary>
        /// Same rules as the other stores: a missing key yields default(T), and a value that is not
        /// a T makes the cast throw.
        /// </summary>
        public T Get<T>(object key)
        {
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
            // No need to clear! 
            // All items are removed after the operation ends.
        }
    }
}
