using System.Security.Principal;
using System.Threading;
using NorbeVex.Library.Provider;

namespace NorbeVex.Library
{
    /// <summary>
    /// Checks the current user's access to a service operation through the authorization rule
    /// that the "Service" category of the "EntityPermission" section gives it: an entity named
    /// after the service contract with a sub-element per operation. An operation with no rule is
    /// open.
    /// </summary>
    public static class BLSecurityManager
    {
        public const string ServiceCategory = "Service";

        /// <summary>
        /// Tells whether the operation has an authorization rule.
        /// </summary>
        public static bool IsConfigured(string serviceName, string methodName)
        {
            return !string.IsNullOrEmpty(GetAuthorizationRule(serviceName, methodName));
        }

        /// <summary>
        /// Tells whether the current user may call the operation.
        /// </summary>
        public static bool CheckPermission(string serviceName, string methodName)
        {
            return CheckPermission(serviceName, methodName, Thread.CurrentPrincipal);
        }

        /// <summary>
        /// Tells whether the principal may call the operation.
        /// </summary>
        public static bool CheckPermission(string serviceName, string methodName, IPrincipal principal)
        {
            string rule = GetAuthorizationRule(serviceName, methodName);
            return string.IsNullOrEmpty(rule) || AuthorizationManager.CheckRule(rule, principal);
        }

        /// <summary>
        /// The configured entry of the operation, or null.
        /// </summary>
        internal static SerializableEntity GetOperation(string serviceName, string methodName)
        {
            SerializableEntity service = EntityPermissionConfigurationProvider.GetEntity(ServiceCategory, serviceName);
            if (service == null || service.EntitySubElements == null || methodName == null || !service.EntitySubElements.ContainsKey(methodName))
            {
                return null;
            }
            return service.EntitySubElements[methodName];
        }

        private static string GetAuthorizationRule(string serviceName, string methodName)
        {
            SerializableEntity operation = GetOperation(serviceName, methodName);
            return operation == null ? null : operation.AuthorizationRule;
        }
    }
}
