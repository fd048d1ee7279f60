using System;
using System.ServiceModel;
using System.Security.Permissions;

namespace NorbeVex.WcfLibrary
{
    /// <summary>
    /// Provides registration service
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RegistrationService : IRegistrationService
    {
        /// <summary>
        /// Event for registration
        /// </summary>
        public static event EventHandler<RegisterEventArgs> Registered;

        /// <summary>
        /// Event for unregistration
        /// </summary>
        public static event EventHandler<RegisterEventArgs> Unregistered;

        /// <summary>
        /// <see cref="IRegistrationService.Register"/>
        /// </summary>
        /// <param name="tenantId"><see cref="IRegistrationService.Register"/></param>
        /// <param name="serviceName"><see cref="IRegistrationService.Register"/></param>
        /// <param name="endpointAddress"><see cref="IRegistrationService.Register"/></param>
        public void Register(string tenantId, string serviceName, string endpointAddress)
        {
            // With InstanceContextMode.Single, one instance serves every call, and the events are
            // static, so handlers apply process-wide. The list is updated before Registered fires,
            // so handlers already see the new address.
            ServiceRegistrationList.Register(tenantId, serviceName, endpointAddress);
            
            if (Registered != null)
                Registered(this, new RegisterEventArgs(tenantId, serviceName, endpointAddress));
        }

        /// <summary>
        /// <see cref="IRegistrationService.Unregister"/>
        /// </summary>
        /// <param name="tenantId"><see cref="IRegistrationService.Unregister"/></param>
        /// <param name="serviceName"><see cref="IRegistrationService.Unregister"/></param>
        public void Unregister(string tenantId, string serviceName)
        {
            // Returns string.Empty when nothing was registered, and Unregistered is still raised
            // in that case.
            string endpointAddress = ServiceRegistrationList.Unregister(tenantId, serviceName);

            if (Unregistered != null)
                Unregistered(this, new RegisterEventArgs(tenantId, serviceName, endpointAddress));
        }
    }
}
