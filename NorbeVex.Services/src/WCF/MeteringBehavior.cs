/*
 * Counts metered service operations per tenant. The dispatch-side MeteringInspector looks up the
 * metering rule for each incoming operation and adjusts that tenant's meter by one.
 * MeteringEndpointBehavior installs the inspector on an endpoint, and MeteringExtensionElement
 * makes the behavior available to configuration.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;
using System.ServiceModel.Channels;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.LicenseManagement;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;

namespace NorbeVex.Services.WCF
{
    #region MessageInspector2
    public class MeteringInspector : IDispatchMessageInspector
    {
        /// <summary>
        /// Resolved once, when the type is first used, and shared by all inspector instances.
        /// </summary>
        static IMeteringService meteringService = ServiceLocator.Resolve<IMeteringService>();
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, System.ServiceModel.InstanceContext instanceContext)
        {
            // The operation name is the part of the SOAP action after the last "/". For example,
            // "urn/IUserService/GetUser" gives "GetUser".
            string operationName = request.Headers.Action.Substring(request.Headers.Action.LastIndexOf('/') + 1);
            // The contract name comes from the host's first endpoint, whichever endpoint received
            // the request.
            MeteringDetail metering = BLMeteringManager.GetMeteringDetails(instanceContext.Host.Description.Endpoints[0].Contract.ContractType.FullName, operationName);
            // Operations with no metering rule, or with an empty usage code, are not counted.
            if (metering != null && !string.IsNullOrEmpty(metering.UsageCode))
            {
                switch (metering.UsageMode)
                {
                    case UsageMode.Increase:
                        // Increase adds one unit to the current tenant's meter for this usage
                        // code.
                        meteringService.IncrementMeterUsage(UserIdentity.TenantID, metering.UsageCode, 1); break;
                    case UsageMode.Reset:
                        meteringService.DecrementMeterUsage(UserIdentity.TenantID, metering.UsageCode, 1); break;
                }
            }
            // The meter is updated before the operation runs, and no correlation state is needed.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            
        }
      
    }
    #endregion


    #region MeteringEndpointBehavior
    public class MeteringEndpointBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        /// <summary>
        /// Metering applies only on the service side; ApplyClientBehavior adds nothing.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MeteringInspector());
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    public class MeteringExtensionElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(MeteringEndpointBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new MeteringEndpointBehavior();
        }
    }
    #endregion

}
