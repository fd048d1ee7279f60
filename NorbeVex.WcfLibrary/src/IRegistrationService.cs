using System.ServiceModel;

namespace NorbeVex.WcfLibrary
{
    /// <summary>
    /// Service contract to register and unregister services
    /// </summary>
    [ServiceContract]
    public interface IRegistrationService
    {
        /// <summary>
        /// To register a service from a tenant with a specific endpoint address
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="serviceName"></param>
        /// <param name="endpointAddress"></param>
        [OperationContract]
        void Register(string tenantId, string serviceName, string endpointAddress);

        /// <summary>
        /// To unregister a registered service
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="serviceName"></param>
        [OperationContract]
        void Unregister(string tenantId, string serviceName);
    }
}
