#region Namespaces

using System.Collections.Generic;
using System.ServiceModel;

#endregion

/// <summary>
/// NorbeVex.Integration.ServiceContracts namespace
/// </summary>
namespace NorbeVex.Integration.ServiceContracts
{
    /// <summary>
    /// WCF interface for service endpoint service
    /// </summary>
    [ServiceContract]
    public interface ICelloServiceEndpointManager
    {
        /// <summary>
        /// Add a new service endpoint
        /// </summary>
        /// <param name="endpoint">NorbeVex.Integration.CelloServiceEndpoint object.</param>
        /// <returns>id of endpoint that has been added.</returns>
        [OperationContract]
        string AddServiceEndpoint(CelloServiceEndpoint endpoint);

        /// <summary>
        /// Update the new service endpoint
        /// </summary>
        /// <param name="endpoint">NorbeVex.Integration.CelloServiceEndpoint object.</param>
        [OperationContract]
        void UpdateServiceEndpoint(CelloServiceEndpoint endpoint);

        /// <summary>
        /// Deletes the service endpoint.
        /// </summary>
        /// <param name="endpointId">The endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void DeleteServiceEndpoint(string endpointId, string tenantId);

        /// <summary>
        /// Get service endpoint metadata for the given endpoint id and tenant id.
        /// </summary>
        /// <param name="endpointId">Id of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>NorbeVex.Integration.CelloServiceEndpoint.</returns>
        [OperationContract]
        CelloServiceEndpoint GetServiceEndpoint(string endpointId, string tenantId);

        /// <summary>
        /// Get service endpoint metadata for the given endpoint name and tenant id.
        /// </summary>
        /// <param name="name">Name of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>NorbeVex.Integration.CelloServiceEndpoint.</returns>
        [OperationContract]
        CelloServiceEndpoint GetServiceEndpointByName(string name, string tenantId);


        /// <summary>
        /// Gets service endpoints for the given tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Dictionary<String, NorbeVex.Integration.CelloServiceEndpoint>.</returns>
        [OperationContract]        
        Dictionary<string, CelloServiceEndpoint> GetServiceEndpointByTenantId(string tenantId);


        /// <summary>
        /// Invokes the service using the endpoint id.
        /// </summary>
        /// <param name="serviceEndpointId">The service endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Output xml string.</returns>
        [OperationContract]
        string InvokeServiceById(string serviceEndpointId, string tenantId, string inputXml);

        /// <summary>
        /// Invokes the service using the endpoint name.
        /// </summary>
        /// <param name="serviceEndpointName">Name of the service endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Output xml string.</returns>
        [OperationContract]
        string InvokeServiceByName(string serviceEndpointName, string tenantId, string inputXml);


        /// <summary>
        /// Invokes the service.
        /// </summary>
        /// <param name="endpointDetails">The endpoint details.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Output xml string.</returns>
        [OperationContract]
        string InvokeService(CelloServiceEndpoint endpointDetails, string inputXml);
    }
}
