using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using NorbeVex.Library;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace NorbeVex.WcfLibrary
{
    /// <summary>
    /// Provides tenant specific message filter dictionary and performs a dynamic modification to endpoint address.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TenantMessageFilterTableDictionary<T> : IMessageFilterTable<T>, IDictionary<MessageFilter, T>
        where T : IEnumerable<System.ServiceModel.Description.ServiceEndpoint>
    {
        /// <summary>
        /// Event for routing
        /// </summary>
        public static event EventHandler<RoutingEventArgs> Routing;

        /// <summary>
        /// Each value is a collection of endpoints. GetMatchingValue rewrites the address of those
        /// endpoints from ServiceRegistrationList, so the stored endpoints are changed in place and
        /// keep the last routed address.
        /// </summary>
        private Dictionary<MessageFilter, T> filters = new Dictionary<MessageFilter, T>();
        /// <summary>
        /// Start index for the next generic enumeration. Each call to GetEnumerator advances it by
        /// one, so successive enumerations begin at successive entries.
        /// </summary>
        private int head;

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingFilter(MessageBuffer, out MessageFilter)"/>
        /// </summary>
        /// <param name="messageBuffer"><see cref="IMessageFilterTable.GetMatchingFilter(MessageBuffer, out MessageFilter)"/></param>
        /// <param name="filter"><see cref="IMessageFilterTable.GetMatchingFilter(MessageBuffer, out MessageFilter)"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingFilter(MessageBuffer, out MessageFilter)"/></returns>
        public bool GetMatchingFilter(MessageBuffer messageBuffer, out MessageFilter filter)
        {
            // CreateMessage builds a new message from the buffer on each call, so the buffer stays
            // readable for other lookups.
            return GetMatchingFilter(messageBuffer.CreateMessage(), out filter);
        }

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingFilter(Message, out MessageFilter)"/>
        /// </summary>
        /// <param name="message"><see cref="IMessageFilterTable.GetMatchingFilter(Message, out MessageFilter)"/></param>
        /// <param name="filter"><see cref="IMessageFilterTable.GetMatchingFilter(Message, out MessageFilter)"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingFilter(Message, out MessageFilter)"/></returns>
        public bool GetMatchingFilter(Message message, out MessageFilter filter)
        {
            Guard.Null("message", message, false);

            // Every filter's Match is run, and for TenantFilter that also refreshes its TenantId
            // and ServiceName. A second match throws MultipleFilterMatchesException. With zero
            // matches, false is returned and filter stays null.
            filter = null;
            int numMatched = 0;
            foreach (MessageFilter key in this.filters.Keys)
            {
                if (key.Match(message))
                {
                    if (numMatched > 0)
                    {
                        throw new MultipleFilterMatchesException("More than one filter matches.");
                    }
                    numMatched++;
                    filter = key;
                }
            }
            return numMatched == 1;
        }

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingFilters(MessageBuffer, ICollection{MessageFilter})"/>
        /// </summary>
        /// <param name="messageBuffer"><see cref="IMessageFilterTable.GetMatchingFilters(MessageBuffer, ICollection{MessageFilter})"/></param>
        /// <param name="results"><see cref="IMessageFilterTable.GetMatchingFilters(MessageBuffer, ICollection{MessageFilter})"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingFilters(MessageBuffer, ICollection{MessageFilter})"/></returns>
        public bool GetMatchingFilters(MessageBuffer messageBuffer, ICollection<MessageFilter> results)
        {
            return GetMatchingFilters(messageBuffer.CreateMessage(), results);
        }

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingFilters(Message, ICollection{MessageFilter})"/>
        /// </summary>
        /// <param name="message"><see cref="IMessageFilterTable.GetMatchingFilters(Message, ICollection{MessageFilter})"/></param>
        /// <param name="results"><see cref="IMessageFilterTable.GetMatchingFilters(Message, ICollection{MessageFilter})"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingFilters(Message, ICollection{MessageFilter})"/></returns>
        public bool GetMatchingFilters(Message message, ICollection<MessageFilter> results)
        {
            Guard.Null("message", message, false);

            int numMatched = 0;
            foreach (MessageFilter key in this.filters.Keys)
            {
                if (key.Match(message))
                {
                    // Matching filters are appended to results, and its earlier contents are kept.
                    results.Add(key);
                    numMatched++;
                }
            }
            return numMatched != 0;
        }

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingValue(MessageBuffer, out T)"/>
        /// </summary>
        /// <param name="messageBuffer"><see cref="IMessageFilterTable.GetMatchingValue(MessageBuffer, out T)"/></param>
        /// <param name="value"><see cref="IMessageFilterTable.GetMatchingValue(MessageBuffer, out T)"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingValue(MessageBuffer, out T)"/></returns>
        public bool GetMatchingValue(MessageBuffer messageBuffer, out T value)
        {
            return GetMatchingValue(messageBuffer.CreateMessage(), out value);
        }

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingValue(Message, out T)"/>
        /// </summary>
        /// <param name="message"><see cref="IMessageFilterTable.GetMatchingValue(Message, out T)"/></param>
        /// <param name="value"><see cref="IMessageFilterTable.GetMatchingValue(Message, out T)"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingValue(Message, out T)"/></returns>
        public bool GetMatchingValue(Message message, out T value)
        {
            value = default(T);

            // Keys are walked in dictionary order, not in the rotating order of GetEnumerator. The
            // first matching filter wins and later filters are not checked, whereas
            // GetMatchingFilter checks all of them.
            foreach (MessageFilter key in this.filters.Keys)
            {
                if (key.Match(message))
                {
                    // TenantId and ServiceName are read only after Match, because TenantFilter
                    // sets them while matching.
                    TenantFilter tenantFilter = key as TenantFilter;

                    if (tenantFilter != null && !string.IsNullOrEmpty(tenantFilter.TenantId) && !string.IsNullOrEmpty(tenantFilter.ServiceName))
                    {
                        // The lookup key is the upper-cased tenant id set by TenantFilter.
                        string address = ServiceRegistrationList.GetEndpointAddress(tenantFilter.TenantId, tenantFilter.ServiceName);

                        if (!string.IsNullOrEmpty(address))
                        {
                            // The endpoint identity comes from the signingCertificateValue app
                            // setting. It is read as ASCII bytes and parsed as a certificate blob
                            // on every routed message. A missing setting makes GetBytes throw
                            // ArgumentNullException.
                            EndpointIdentity identity = EndpointIdentity.CreateX509CertificateIdentity(ImportFromBlob(Encoding.ASCII.GetBytes(ConfigurationManager.AppSettings["signingCertificateValue"])));
                            EndpointAddress destination = new EndpointAddress(new Uri(address), identity, new AddressHeaderCollection());

                            // Every endpoint in the stored collection gets the new address. The
                            // collection is shared, so the change stays for later messages matched
                            // by the same filter until it is rewritten.
                            foreach (ServiceEndpoint endpoint in this.filters[key])
                            {
                                endpoint.Address = destination;
                            }

                            value = this.filters[key];
                        }

                        // Routing is raised whether or not an address was found. The address is
                        // string.Empty when none was registered.
                        if (Routing != null)
                            Routing(this, new RoutingEventArgs(tenantFilter.TenantId, tenantFilter.ServiceName, address));
                    }
                    else
                    {
                        // Filters other than TenantFilter, and a TenantFilter without a tenant or
                        // service, return their stored endpoints unchanged.
                        value = this.filters[key];
                    }

                    // When a TenantFilter matched but no address was registered, value stays
                    // default and false is returned even though a filter matched.
                    return value != null; // return the first match
                }
            }
            return false;
        }

        private static X509Certificate2 ImportFromBlob(byte[] certBlob)
        {
            // Only the first certificate in the imported blob is used. An empty collection makes
            // collection[0] throw, and unreadable data makes Import throw CryptographicException.
            X509Certificate2Collection collection = new X509Certificate2Collection();
            collection.Import(certBlob);
            return collection[0];
        }

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingValues(MessageBuffer, ICollection{T})"/>
        /// </summary>
        /// <param name="messageBuffer"><see cref="IMessageFilterTable.GetMatchingValues(MessageBuffer, ICollection{T})"/></param>
        /// <param name="results"><see cref="IMessageFilterTable.GetMatchingValues(MessageBuffer, ICollection{T})"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingValues(MessageBuffer, ICollection{T})"/></returns>
        public bool GetMatchingValues(MessageBuffer messageBuffer, ICollection<T> results)
        {
            return GetMatchingValues(messageBuffer.CreateMessage(), results);
        }

        /// <summary>
        /// <see cref="IMessageFilterTable.GetMatchingValues(Message, ICollection{T})"/>
        /// </summary>
        /// <param name="message"><see cref="IMessageFilterTable.GetMatchingValues(Message, ICollection{T})"/></param>
        /// <param name="results"><see cref="IMessageFilterTable.GetMatchingValues(Message, ICollection{T})"/></param>
        /// <returns><see cref="IMessageFilterTable.GetMatchingValues(Message, ICollection{T})"/></returns>
        public bool GetMatchingValues(Message message, ICollection<T> results)
        {
            Guard.Null("message", message, false);

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            int numMatched = 0;
            foreach (MessageFilter key in this.filters.Keys)
            {
                if (key.Match(message))
                {
                    // Each matching filter adds its whole endpoint collection as a single item.
                    results.Add(this.filters[key]);
                    numMatched++;
                }
            }
            return numMatched != 0;
        }

        /// <summary>
        /// <see cref="IDictionary{TKey, TValue}.Add(TKey, TValue)"/>
        /// </summary>
        /// <param name="key"><see cref="IDictionary{TKey, TValue}.Add(TKey, TValue)"/></param>
        /// <param name="value"><see cref="IDictionary{TKey, TValue}.Add(TKey, TValue)"/></param>
        public void Add(MessageFilter key, T value)
        {
            // Throws ArgumentException for a filter already present. The KeyValuePair overload and
            // the indexer setter overwrite instead.
            this.filters.Add(key, value);
        }

        /// <summary>
        /// <see cref="IDictionary{TKey, TValue}.ContainsKey(TKey)"/>
        /// </summary>
        /// <param name="key"><see cref="IDictionary{TKey, TValue}.ContainsKey(TKey)"/></param>
        /// <returns><see cref="IDictionary{TKey, TValue}.ContainsKey(TKey)"/></returns>
        public bool ContainsKey(MessageFilter key)
        {
            return this.filters.ContainsKey(key);
        }

        /// <summary>
        /// <see cref="IDictionary{TKey, TValue}.Keys"/>
        /// </summary>
        public ICollection<MessageFilter> Keys
        {
            get { return this.filters.Keys; }
        }

        /// <summary>
        /// <see cref="IDictionary{TKey, TValue}.Remove(TKey)"/>
        /// </summary>
        /// <param name="key"><see cref="IDictionary{TKey, TValue}.Remove(TKey)"/></param>
        /// <returns><see cref="IDictionary{TKey, TValue}.Remove(TKey)"/></returns>
        public bool Remove(MessageFilter key)
        {
            if (this.ContainsKey(key))
            {
                this.filters.Remove(key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// <see cref="IDictionary{TKey, TValue}.TryGetValue(TKey, out TValue)"/>
        /// </summary>
        /// <param name="key"><see cref="IDictionary{TKey, TValue}.TryGetValue(TKey, out TValue)"/></param>
        /// <param name="value"><see cref="IDictionary{TKey, TValue}.TryGetValue(TKey, out TValue)"/></param>
        /// <returns><see cref="IDictionary{TKey, TValue}.TryGetValue(TKey, out TValue)"/></returns>
        public bool TryGetValue(MessageFilter key, out T value)
        {
            T val;
            if (this.filters.TryGetValue(key, out val))
            {
                value = val;
                return true;
            }
            else
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// <see cref="IDictionary{TKey, TValue}.Values"/>
        /// </summary>
        public ICollection<T> Values
        {
            get { return this.filters.Values; }
        }

        /// <summary>
        /// <see cref="IDictionary{TKey, TValue}.this[TKey]"/>
        /// </summary>
        /// <param name="key"><see cref="IDictionary{TKey, TValue}.this[TKey]"/></param>
        /// <returns><see cref="IDictionary{TKey, TValue}.this[TKey]"/></returns>
        public T this[MessageFilter key]
        {
            get
            {
                // Returns default(T) for an unknown filter instead of throwing
                // KeyNotFoundException.
                if (ContainsKey(key))
                    return this.filters[key];

                return default(T);
            }
            set
            {
                if (!ContainsKey(key))
                    this.filters.Add(key, value);
                else
                    this.filters[key] = value;
            }
        }

        /// <summary>
        /// <see cref="ICollection{TKey, TValue}.Add(TKey, TValue)"/>
        /// </summary>
        /// <param name="item"><see cref="ICollection{TKey, TValue}.Add(TKey, TValue)"/></param>
        /// <returns><see cref="ICollection{TKey, TValue}.Add(TKey, TValue)"/></returns>
        public void Add(KeyValuePair<MessageFilter, T> item)
        {
            if (!ContainsKey(item.Key))
                this.filters.Add(item.Key, item.Value);
            else
                this.filters[item.Key] = item.Value;
        }

        /// <summary>
        /// <see cref="ICollection{TKey, TValue}.Clear"/>
        /// </summary>
        public void Clear()
        {
            this.filters.Clear();
        }

        /// <summary>
        /// <see cref="ICollection{TKey, TValue}.Contains(TKey, TValue)"/>
        /// </summary>
        /// <param name="item"><see cref="ICollection{TKey, TValue}.Contains(TKey, TValue)"/></param>
        /// <returns><see cref="ICollection{TKey, TValue}.Contains(TKey, TValue)"/></returns>
        public bool Contains(KeyValuePair<MessageFilter, T> item)
        {
            // Compares the stored value with Equals. Two distinct endpoint collections with the
            // same contents are equal only if T overrides Equals.
            if (this.ContainsKey(item.Key))
                return this.filters[item.Key].Equals(item.Value);

            return false;
        }

        /// <summary>
        /// <see cref="ICollection{TKey, TValue}.CopyTo(TKey, TValue)"/>
        /// </summary>
        /// <param name="array"><see cref="ICollection{TKey, TValue}.CopyTo(TKey, TValue)"/></param>
        /// <param name="arrayIndex"><see cref="ICollection{TKey, TValue}.CopyTo(TKey, TValue)"/></param>
        public void CopyTo(KeyValuePair<MessageFilter, T>[] array, int arrayIndex)
        {
            ((System.Collections.ICollection)this.filters).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// <see cref="ICollection{TKey, TValue}.Count"/>
        /// </summary>
        public int Count
        {
            get { return this.filters.Count; }
        }

        /// <summary>
        /// <see cref="ICollection{TKey, TValue}.IsReadOnly"/>
        /// </summary>
        public bool IsReadOnly
		{
            get { return false; }
        }

        /// <summary>
        /// <see cref="ICollection{TKey, TValue}.Remove(TKey, TValue)"/>
        /// </summary>
        /// <param name="item"><see cref="ICollection{TKey, TValue}.Remove(TKey, TValue)"/></param>
        /// <returns><see cref="ICollection{TKey, TValue}.Remove(TKey, TValue)"/></returns>
        public bool Remove(KeyValuePair<MessageFilter, T> item)
        {
            // Removes by key alone and does not compare the item's value.
            return ContainsKey(item.Key) && this.filters.Remove(item.Key);
        }

        /// <summary>
        /// <see cref="IEnumerable{TKey, TValue}.GetEnumerator"/>
        /// </summary>
        /// <returns><see cref="IEnumerable{TKey, TValue}.GetEnumerator"/></returns>
        public IEnumerator<KeyValuePair<MessageFilter, T>> GetEnumerator()
        {
            int currentHead;
            List<KeyValuePair<MessageFilter, T>> entries;

            // The lock covers only the head update and the snapshot. Iteration runs over the
            // copied list, so changes to the table during enumeration do not affect it.
            lock (this.filters)
            {
                // With three entries, successive calls start at 0, 1 and 2, then head wraps to 0.
                // The second call yields entries 1, 2, 0. With an empty table, head never equals
                // Count, so it keeps growing.
                currentHead = this.head++;
                if (head == this.filters.Count) head = 0;
                entries = new List<KeyValuePair<MessageFilter, T>>(this.filters);
            }

            for (int i = currentHead; i < entries.Count; i++)
            {
                yield return entries[i];
            }
            // If the table shrank so that currentHead is past the end, the first loop yields
            // nothing and this loop still yields each entry once.
            for (int i = 0; i < currentHead && i < entries.Count; i++)
            {
                yield return entries[i];
            }
        }

        /// <summary>
        /// <see cref="IEnumerable.GetEnumerator"/>
        /// </summary>
        /// <returns><see cref="IEnumerable.GetEnumerator"/></returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator walks the dictionary directly, with no snapshot and no
            // rotating start.
            return this.filters.GetEnumerator();
        }
    }
}
