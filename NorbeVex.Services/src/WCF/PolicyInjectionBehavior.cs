/*
 * Defines an endpoint behavior and the configuration element that creates it. All four
 * IEndpointBehavior members have empty bodies, so attaching the behavior through configuration
 * leaves bindings, client runtime and dispatch runtime as they are.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.LicenseManagement;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace NorbeVex.Services.WCF
{
    /// <summary>
    /// Each member leaves its argument unchanged.
    /// </summary>
    public class PolicyInjectionEndpointBehavior : IEndpointBehavior
    {

        #region IEndpointBehavior Members
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
        #endregion
    }

    /// <summary>
    /// BehaviorType and CreateBehavior both name PolicyInjectionEndpointBehavior, which
    /// configuration uses to create one instance per use.
    /// </summary>
    public class PolicyInjectionExtensionElement : BehaviorExtensionElement
    {
        #region BehaviorExtensionElement Members
        public override System.Type BehaviorType
        {
            get { return typeof(PolicyInjectionEndpointBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new PolicyInjectionEndpointBehavior();
        }
        #endregion

    }
}
