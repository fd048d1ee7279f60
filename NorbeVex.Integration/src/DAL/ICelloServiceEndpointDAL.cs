#region Namespaces

using System.Collections.Generic;

#endregion

namespace NorbeVex.Integration.DAL
{
    /// <summary>
    /// Interface for service endpoint.
    /// </summary>
    public interface ICelloServiceEndpointDAL
    {

        /// <summary>
        /// Creates the service endpoint.
        /// </summary>
        /// <param name="serviceEndpoint">NorbeVex.Integration.CelloServiceEndpoint.</param>
        string Create(CelloServiceEndpoint serviceEndpoint);


        /// <summary>
        /// Updates the service endpoint.
        /// </summary>
        /// <param name="serviceEndpoint">NorbeVex.Integration.CelloServiceEndpoint.</param>
        void Update(CelloServiceEndpoint serviceEndpoint);


        /// <summary>
        /// Deletes the service endpoint by id.
        /// </summary>
        /// <param name="id">Service endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        void Delete(string id, string tenantId);


        /// <summary>
        /// Gets the service endpoint by id.
        /// </summary>
        /// <param name="id">Service endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>NorbeVex.Integration.CelloServiceEndpoint.</returns>
        CelloServiceEndpoint GetServiceEndpointById(string id, string tenantId);



        /// <summary>
        /// Gets the service endpoint by name.
        /// </summary>
        /// <param name="name">Name of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>NorbeVex.Integration.CelloServiceEndpoint.</returns>
        CelloServiceEndpoint GetServiceEndpointByName(string name, string tenantId);

        /// <summary>
        /// Checks whether duplicate service endpoint name exists or not.
        /// </summary>
        /// <param name="id">Service endpoint id.</param>
        /// <param name="name">Name of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>True if record is already exists or return false.</returns>
        bool CheckDuplicateServiceEndpointName(string id, string name, string tenantId);

        /// <summary>
        /// Search for the service endpoint details.
        /// </summary>
        /// <param name="name">Name of the service endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Dictionary of NorbeVex.Integration.CelloServiceEndpoint.</returns>
        Dictionary<string, CelloServiceEndpoint> Search(string name, string tenantId);
    }
}
