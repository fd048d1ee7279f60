using System;
using System.Collections.Generic;

namespace NorbeVex.WcfLibrary
{
    /// <summary>
    /// Maintains list of tenant-specific serivces and their endpoint address.
    /// </summary>
    public static class ServiceRegistrationList
    {
        /// <summary>
        /// Object to lock threads while reading and updating the information
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Registration information containing TenantID - > Service Name -> EndpointAdrress mapping
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> RegistrationInfo = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Registers serice and endpoint address for the specified tenant
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="serviceName"></param>
        /// <param name="endpointAddress"></param>
        public static void Register(string tenantId, string serviceName, string endpointAddress)
        {
            // One lock guards every read and write of both dictionary levels, because Dictionary
            // does not support concurrent modification. Keys compare ordinally and
            // case-sensitively. TenantFilter looks tenants up upper-cased, so routing finds only
            // tenant ids registered in upper case.
            lock (lockObject)
            {
                if (!RegistrationInfo.ContainsKey(tenantId))
                {
                    RegistrationInfo.Add(tenantId, new Dictionary<string, string>());
                }

                // Registering an existing service overwrites its address, so the last registration
                // wins.
                if (RegistrationInfo[tenantId].ContainsKey(serviceName))
                {
                    RegistrationInfo[tenantId][serviceName] = endpointAddress;
                }
                else
                {
                    RegistrationInfo[tenantId].Add(serviceName, endpointAddress);
                }
            }
        }

        /// <summary>
        /// Unregisters service for the specified tenant and returns the address it was registered with
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static string Unregister(string tenantId, string serviceName)
        {
            lock (lockObject)
            {
                // An unknown tenant gets an empty inner dictionary added here, so Unregister can
                // grow the tenant list even when it removes nothing.
                if (!RegistrationInfo.ContainsKey(tenantId))
                {
                    RegistrationInfo.Add(tenantId, new Dictionary<string, string>());
                }

                if (RegistrationInfo[tenantId].ContainsKey(serviceName))
                {
                    string address = RegistrationInfo[tenantId][serviceName];
                    RegistrationInfo[tenantId].Remove(serviceName);

                    return address;
                }
            }

            // string.Empty also results when the service was absent. A service registered with an
            // empty address cannot be told apart from one never registered.
            return string.Empty;
        }

        /// <summary>
        /// Provides registered endpoint address for the specified service. If not found returns string.Emty
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static string GetEndpointAddress(string tenantId, string serviceName)
        {
            lock (lockObject)
            {
                if (RegistrationInfo.ContainsKey(tenantId) && RegistrationInfo[tenantId].ContainsKey(serviceName))
                {
                    return RegistrationInfo[tenantId][serviceName];
                }
            }

            return string.Empty;
        }
    }
}
