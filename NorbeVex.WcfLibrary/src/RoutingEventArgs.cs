using System;

namespace NorbeVex.WcfLibrary
{
    /// <summary>
    /// Event arguments for routing event
    /// </summary>
    [Serializable]
    public class RoutingEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates arguments for routing event
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="serviceName"></param>
        /// <param name="endpointAddress"></param>
        public RoutingEventArgs(string tenantId, string serviceName, string endpointAddress)
        {
            // Values are fixed at construction. TenantId arrives upper-cased by TenantFilter.
            // EndpointAddress is string.Empty when no registration matched, because Routing is
            // raised even then.
            this.TenantId = tenantId;
            this.ServiceName = serviceName;
            this.EndpointAddress = endpointAddress;
        }

        /// <summary>
        /// Gets the Tenant ID
        /// </summary>
        public string TenantId { get; private set; }

        /// <summary>
        /// Gets the Service Name
        /// </summary>
        public string ServiceName { get; private set; }

        /// <summary>
        /// Gets the Endpoint Address
        /// </summary>
        public string EndpointAddress { get; private set; }
    }
}
