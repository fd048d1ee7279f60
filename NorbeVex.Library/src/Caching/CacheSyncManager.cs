/*
 * Sends cache removals and updates from this process to each peer cache server listed in the
 * comma-separated CacheServerEndpoints app setting, and self-hosts the receiving side of that sync
 * service. The static constructor reads the endpoint list once. Remove and Update then build a new
 * client per endpoint, pick an HTTP, HTTPS or TCP binding from the address prefix, and fire a
 * one-way asynchronous call whose callback closes or aborts that client. HostCacheSyncService
 * opens one static ServiceHost, which CloseHosting later shuts down. Failures inside these public
 * methods go to the exception service under one policy instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Description;
using NorbeVex.Library.CacheSyncServiceReference;

namespace NorbeVex.Library.Caching
{
    public class CacheSyncManager : ICacheSyncManager
    {
        /// <summary>
        /// Policy name passed with every exception these methods hand to the exception service.
        /// </summary>
        private const string policyName = "GlobalExceptionLogger";
        /// <summary>
        /// Filled once by the static constructor and only read afterwards, so a setting changed
        /// while the process runs is not seen.
        /// </summary>
        private static ICollection<string> syncServerEndpoints;
        /// <summary>
        /// The one self-hosted listener; it stays null until HostCacheSyncService creates it, which
        /// is how CloseHosting tells that nothing was hosted.
        /// </summary>
        private static ServiceHost cacheServiceHost = null;

        /// <summary>
        /// Initializes static members of the <see cref="CacheSyncManager"/> class.
        /// </summary>
        static CacheSyncManager()
        {
            var list = new System.Collections.Generic.List<string>();
            var address = ConfigurationManager.AppSettings["CacheServerEndpoints"];

            if (!String.IsNullOrEmpty(address))
                list.AddRange(address.Split(','));

            syncServerEndpoints = new Collection<string>(list);
        }

        /// <summary>
        /// Remove the cache instance from caching host server
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="cacheManagerName">name of the cache to be removed</param>
        public void Remove(string key, string cacheManagerName)
        {
            if (syncServerEndpoints.Count == 0)
                return;

            foreach (var hostAddress in syncServerEndpoints)
            {
                // Empty entries from doubled or trailing commas are skipped here.
                if (!String.IsNullOrEmpty(hostAddress))
                {
                    // Each endpoint has its own try, so a failure to build a client or start the
                    // call for one server does not stop the loop for the rest.
                    try
                    {
                        CacheSyncServiceClient client = GetClient(hostAddress);
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Removing Cache {1} from cache server {0}",
                                                      hostAddress, key));
                        
                        // BeginRemove returns without waiting; the callback runs later, usually on
                        // another thread, so its failures cannot reach the outer catch and are
                        // handled inside it.
                        client.BeginRemove(key, cacheManagerName, ar =>
                        {
                            try
                            {
                                client.EndRemove(ar);
                                client.Close();
                            }
                            catch (Exception callbackEx)
                            {
                                // Abort is used instead of Close after a failure, because Close on
                                // a faulted WCF channel throws; each call owns its own client, so
                                // this releases only that one.
                                client.Abort();
                                ExceptionService.HandleException(callbackEx, policyName);
                            }
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        ExceptionService.HandleException(ex, policyName);
                    }
                }
            }
        }

        /// <summary>
        /// Update the cache instance in caching host server
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        /// <param name="cacheManagerName">the cache instance from which value to be updated</param>
        public void Update(string key, object value, string cacheManagerName)
        {
            if (syncServerEndpoints.Count == 0)
                return;

            foreach (var hostAddress in syncServerEndpoints)
            {
                if (!String.IsNullOrEmpty(hostAddress))
                {
                    try
                    {
                        CacheSyncServiceClient client = GetClient(hostAddress);
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Updating Cache Value for cache server {0} with key {1}",
                                                      hostAddress, key));
                        
                        // The value is serialized to an XML string inside the loop, so it is
                        // serialized once per endpoint; the receiving side gets only this string.
                        client.BeginUpdate(key, CelloXmlSerializer.SerializeUsingNetDataContractSerializer(value), cacheManagerName, ar =>
                        {
                            try
                            {
                                client.EndUpdate(ar);
                                client.Close();
                            }
                            catch (Exception callbackEx)
                            {
                                client.Abort();
                                ExceptionService.HandleException(callbackEx, policyName);
                            }
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        ExceptionService.HandleException(ex, policyName);
                    }
                }
            }
        }


        private static CacheSyncServiceClient GetClient(string address)
        {
            CacheSyncServiceClient client;

            if (address.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                client = new CacheSyncServiceClient(GetBasicHttpBinding(address.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None), new EndpointAddress(address));
            else
                client = new CacheSyncServiceClient(GetNetTcpBinding(), new EndpointAddress(address));

            return client;
        }

        private static BasicHttpBinding GetBasicHttpBinding(BasicHttpSecurityMode securityMode)
        {
            // All size quotas are raised to Int32.MaxValue so that large serialized values are not
            // rejected by WCF's default limits. The clients and the host both use these builders,
            // so their limits match.
            BasicHttpBinding binding = new BasicHttpBinding(securityMode);

            // Setup the large message quotas, since a lot of metadata queries can be pretty large
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;

            return binding;
        }

        private static NetTcpBinding GetNetTcpBinding()
        {
            // Security is switched off for TCP, which matches the clients that Remove and Update
            // create for non-HTTP addresses.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);

            // Setup the large message quotas, since a lot of metadata queries can be pretty large
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;

            return binding;
        }

        /// <summary>
        /// Hosts the cache synchronization service.
        /// </summary>
        /// <param name="baseAddress">The base address.</param>
        public static void HostCacheSyncService(string baseAddress)
        {
            Guard.NullOrEmpty("baseAddress", baseAddress, false);

            try
            {
                // ICacheSyncService here binds to the contract in this Caching namespace, not the
                // client reference interface, because types of the enclosing namespace win over
                // using directives. The resolved object is passed as a singleton instance, so one
                // object serves all calls.
                cacheServiceHost = new ServiceHost(ServiceLocator.Resolve<ICacheSyncService>(), new Uri(baseAddress));

                // The base address scheme picks the setup. net.tcp gets the TCP binding plus a
                // metadata exchange endpoint over TCP; anything else gets BasicHttp, with
                // Transport security for https and metadata published by HTTP GET.
                if (baseAddress.StartsWith("net.tcp", StringComparison.OrdinalIgnoreCase))
                {
                    cacheServiceHost.AddServiceEndpoint(typeof(ICacheSyncService), GetNetTcpBinding(), baseAddress);

                    var metadataBehavior = new ServiceMetadataBehavior();
                    var mexBinding = MetadataExchangeBindings.CreateMexTcpBinding();

                    metadataBehavior.HttpGetEnabled = false;
                    metadataBehavior.HttpsGetEnabled = false;
                    
                    cacheServiceHost.Description.Behaviors.Add(metadataBehavior);
                    // The relative "mex" address is resolved against the base address given to the
                    // host.
                    cacheServiceHost.AddServiceEndpoint(typeof(IMetadataExchange), mexBinding, "mex");
                }
                else
                {
                    var mode = baseAddress.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;

                    cacheServiceHost.AddServiceEndpoint(typeof(ICacheSyncService), GetBasicHttpBinding(mode), baseAddress);

                    var metadataBehavior = new ServiceMetadataBehavior();
                    metadataBehavior.HttpGetEnabled = true;
                    // Metadata policy is exported in WS-Policy 1.5 form.
                    metadataBehavior.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
                    cacheServiceHost.Description.Behaviors.Add(metadataBehavior);
                }

                // The handler is attached before Open, so a fault at any time after opening is
                // traced.
                cacheServiceHost.Faulted += (s, e) =>
                {
                    Trace.WriteLine("Cache Synchronization Service self hosting faulted!");
                };

                cacheServiceHost.Open();

                Trace.WriteLine("Cache Synchronization Service is started...............");
                Trace.WriteLine(@"Listening at");
                // Tracing runs after Open, so ListenUri shows the address actually in use; in the
                // TCP branch this includes the mex endpoint.
                foreach (ServiceEndpoint endpoint in cacheServiceHost.Description.Endpoints)
                {
                    Trace.WriteLine("Endpoint details:");
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Logical address: \t{0}", endpoint.Address));
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Physical address: \t{0}", endpoint.ListenUri));
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Binding: \t{0}", endpoint.Binding.Name));
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Contract: \t{0}", endpoint.Contract.Name));
                }
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, policyName);
            }
        }

        /// <summary>
        /// Close the self hosted cache synv service.
        /// </summary>
        public static void CloseHosting()
        {
            // Null means HostCacheSyncService never created a host in this process.
            if (cacheServiceHost == null)
            {
                Trace.WriteLine("Cache Synchronization Service not hosted!");
                return;
            }

            Trace.WriteLine("Cache Synchronization Service stopping..............");

            try
            {
                // A faulted host can only be aborted, because Close would throw; an already closed
                // host is left alone, so a repeated call only traces.
                if (cacheServiceHost.State == CommunicationState.Faulted)
                    cacheServiceHost.Abort();
                else if (cacheServiceHost.State != CommunicationState.Closed)
                    cacheServiceHost.Close();

                Trace.WriteLine("Cache Synchronization Service stopped!");
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, policyName);
            }
        }
    }
}
