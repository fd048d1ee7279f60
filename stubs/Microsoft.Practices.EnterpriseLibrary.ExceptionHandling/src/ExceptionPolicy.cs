// Stand-in for Enterprise Library's ExceptionPolicy (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling):
// finds the named policy in the exceptionHandling section, takes the entry for the exception's nearest
// configured type, runs its handlers in order and acts on its postHandlingAction.
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        /// <summary>
        /// Handles the exception by the policy; returns true when the caller should rethrow it.
        /// ThrowNewException throws the exception the last handler returned.
        /// </summary>
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            if (exceptionToHandle == null)
                throw new ArgumentNullException("exceptionToHandle");

            IConfigurationSource source = new SystemConfigurationSource();
            ExceptionHandlingSettings settings = (ExceptionHandlingSettings)source.GetSection(ExceptionHandlingSettings.SectionName);
            ExceptionPolicyData policy = settings == null ? null : settings.ExceptionPolicies.Get(policyName);
            if (policy == null)
                throw new ConfigurationErrorsException("The exception policy '" + policyName + "' is not configured.");

            ExceptionTypeData entry = FindEntry(policy, exceptionToHandle.GetType());
            if (entry == null)
                return true;

            Guid handlingInstanceId = Guid.NewGuid();
            Exception current = exceptionToHandle;
            foreach (ExceptionHandlerData handlerData in entry.ExceptionHandlers)
            {
                IExceptionHandler handler = ConfiguredObjectFactory.Create<IExceptionHandler, ExceptionHandlerData>(handlerData, source);
                current = handler.HandleException(current, handlingInstanceId);
            }

            switch (entry.PostHandlingAction)
            {
                case PostHandlingAction.NotifyRethrow:
                    return true;
                case PostHandlingAction.ThrowNewException:
                    throw current;
                default:
                    return false;
            }
        }

        private static ExceptionTypeData FindEntry(ExceptionPolicyData policy, Type exceptionType)
        {
            for (Type type = exceptionType; type != null; type = type.BaseType)
                foreach (ExceptionTypeData entry in policy.ExceptionTypes)
                    if (entry.Type == type)
                        return entry;
            return null;
        }
    }
}
