#region Namespaces

using System.Collections.Generic;
using NorbeVex.Integration.ServiceContracts;
using NorbeVex.Library;

#endregion

namespace NorbeVex.Integration.ServiceProxies
{
    /// <summary>
    /// Service endpoint proxy class.
    /// </summary>
    public static class CelloServiceEndpointProxy
    {
        /// <summary>
        /// Adds the service endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        public static string AddServiceEndpoint(CelloServiceEndpoint endpoint)
        {
            // Every call resolves the manager from ServiceLocator afresh, so calls go to whatever
            // implementation is registered at that moment. No resolved instance is kept between
            // calls.
            return ServiceLocator.Resolve<ICelloServiceEndpointManager>().AddServiceEndpoint(endpoint);
        }

        /// <summary>
        /// Updates the service endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        public static void UpdateServiceEndpoint(CelloServiceEndpoint endpoint)
        {
            // In the manager implementation in this library, validation, password encryption and
            // cache refresh all happen on that side, so callers pass the endpoint as entered.
            ServiceLocator.Resolve<ICelloServiceEndpointManager>().UpdateServiceEndpoint(endpoint);
        }

        /// <summary>
        /// Deletes the service endpoint.
        /// </summary>
        /// <param name="endpointId">The endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void DeleteServiceEndpoint(string endpointId, string tenantId)
        {
            // The tenant id is required along with the id. An endpoint that belongs to another
            // tenant is treated as not found.
            ServiceLocator.Resolve<ICelloServiceEndpointManager>().DeleteServiceEndpoint(endpointId, tenantId);
        }

        /// <summary>
        /// Gets the service endpoint.
        /// </summary>
        /// <param name="endpointId">The endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>        
        public static CelloServiceEndpoint GetServiceEndpoint(string endpointId, string tenantId)
        {
            return ServiceLocator.Resolve<ICelloServiceEndpointManager>().GetServiceEndpoint(endpointId, tenantId);
        }

        /// <summary>
        /// Gets the name of the service endpoint by.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static CelloServiceEndpoint GetServiceEndpointByName(string name, string tenantId)
        {
            return ServiceLocator.Resolve<ICelloServiceEndpointManager>().GetServiceEndpointByName(name, tenantId);
        }

        /// <summary>
        /// Gets the service endpoint by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>        
        public static Dictionary<string, CelloServiceEndpoint> GetServiceEndpointByTenantId(string tenantId)
        {
            return ServiceLocator.Resolve<ICelloServiceEndpointManager>().GetServiceEndpointByTenantId(tenantId);
        }


        /// <summary>
        /// Invokes the service by id.
        /// </summary>
        /// <param name="serviceEndpointId">The service endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Service response.</returns>
        public static string InvokeServiceById(string serviceEndpointId, string tenantId, string inputXml)
        {
            // A missing endpoint, or one without an address, surfaces as a
            // CelloServiceEndpointException from the manager rather than as a null result.
            return ServiceLocator.Resolve<ICelloServiceEndpointManager>().InvokeServiceById(serviceEndpointId, tenantId, inputXml);
        }

        /// <summary>
        /// Invokes the service.
        /// </summary>
        /// <param name="endpointDetails">The endpoint details.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Service response.</returns>
        public static string InvokeService(CelloServiceEndpoint endpointDetails, string inputXml)
        {
            return ServiceLocator.Resolve<ICelloServiceEndpointManager>().InvokeService(endpointDetails, inputXml);
        }

        /// <summary>
        /// Invoke service by name syncrounously.
        /// </summary>
        /// <param name="serviceEndpointName">Name of the service endpoint name.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Response string.</returns>
        public static string InvokeServiceByName(string serviceEndpointName, string tenantId, string inputXml)
        {
            // Lookup is by name within the tenant. Names are kept unique per tenant when endpoints
            // are added or updated.
            return ServiceLocator.Resolve<ICelloServiceEndpointManager>().InvokeServiceByName(serviceEndpointName, tenantId, inputXml);
        }
    }
}
