/*
 * Builds WCF hosts for .svc files so that service objects come from ServiceLocator rather than
 * from WCF's own construction. CreateServiceHost turns the constructor string into a type, lets
 * the base factory build the host, and adds a ServiceLocatorInstanceProvider as a service
 * behaviour. When the host opens, that behaviour's ApplyDispatchBehavior gives each endpoint whose
 * contract it finds its own provider, carrying that contract's type. Each GetInstance then asks
 * ServiceLocator for the implementation of that type.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web.Compilation;
using NorbeVex.Library;

namespace NorbeVex.Services.WCF
{
    /// <summary>
    /// Hosts a .svc service of the web application: the host takes its endpoints and behaviours from
    /// system.serviceModel, and each call's service instance comes from the ServiceLocator's container,
    /// as the in-process proxies get it.
    /// </summary>
    public class CelloServiceHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            // The true argument makes BuildManager throw when the type named in the .svc cannot be
            // found, instead of returning null.
            ServiceHost host = CreateServiceHost(BuildManager.GetType(constructorString, true), baseAddresses);
            // This instance has no contract type and acts only as the behaviour; the providers
            // that create objects are made per endpoint in ApplyDispatchBehavior.
            host.Description.Behaviors.Add(new ServiceLocatorInstanceProvider());
            return host;
        }
    }

    /// <summary>
    /// Creates the service of an endpoint's contract through ServiceLocator.
    /// </summary>
    public class ServiceLocatorInstanceProvider : IServiceBehavior, IInstanceProvider
    {
        private readonly Type contractType;

        public ServiceLocatorInstanceProvider(Type contractType = null)
        {
            this.contractType = contractType;
        }

        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            return ServiceLocator.GetServiceImplementation(this.contractType);
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            return this.GetInstance(instanceContext, null);
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
                foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                {
                    // A dispatcher is matched to its endpoint description by contract name and
                    // namespace together. A dispatcher with no match keeps the instance provider
                    // WCF gave it.
                    ServiceEndpoint endpoint = serviceDescription.Endpoints.FirstOrDefault(e => e.Contract.Name == endpointDispatcher.ContractName && e.Contract.Namespace == endpointDispatcher.ContractNamespace);
                    if (endpoint != null)
                        endpointDispatcher.DispatchRuntime.InstanceProvider = new ServiceLocatorInstanceProvider(endpoint.Contract.ContractType);
                }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
