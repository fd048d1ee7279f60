/*
 * Builds WCF service instances through the Enterprise Library policy injector. The constructor
 * keeps an optional contract type and creates one injector that all providers share. GetInstance
 * creates the host's service type, exposed as that contract when one was given, and
 * ReleaseInstance disposes instances that implement IDisposable.
 */
using System;
using System.ServiceModel.Dispatcher;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NorbeVex.Library
{
    public class PolicyInjectionInstanceProvider : IInstanceProvider
    {
        private Type serviceContractType;
        private static PolicyInjectorFactory fac = new PolicyInjectorFactory();

        /// <summary>
        /// Static, so it is created by the first constructor call and reused by later providers.
        /// </summary>
        private static PolicyInjector injector;

        public PolicyInjectionInstanceProvider(Type type)
        {
            this.serviceContractType = type;

            if (injector == null)
                injector = fac.Create();
        }

        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            Type serviceType = instanceContext.Host.Description.ServiceType;

            // A null contract type means the service type is created on its own.
            if (this.serviceContractType != null)
            {
                return injector.Create(serviceType, serviceContractType);
            }
            else
            {
                return injector.Create(serviceType);
            }
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            // The message argument is not read by the other overload, so null is passed.
            return this.GetInstance(instanceContext, null);
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
            IDisposable disposable = instance as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
