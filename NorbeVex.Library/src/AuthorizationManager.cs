using System.Security.Principal;
using NorbeVex.Library.Provider;

namespace NorbeVex.Library
{
    /// <summary>
    /// Evaluates authorization rules such as <c>R:GR$Product_Admin OR P:View_User</c> for a
    /// principal, and reports each check to the security introspection observers.
    /// </summary>
    public static class AuthorizationManager
    {
        /// <summary>
        /// Tells whether the principal satisfies the rule.
        /// </summary>
        public static bool CheckRule(string rule, IPrincipal principal)
        {
            Guard.NullOrEmpty("rule", rule);
            bool status = new Parser().Parse(rule).Evaluate(principal);
            Introspection.Dispatchers.SecurityDispatcher.Intercept(new SecurityIntrospectionContext
            {
                Resource = principal != null && principal.Identity != null ? principal.Identity.Name : null,
                AuthorizationRule = rule,
                AccessStatus = status
            });
            return status;
        }
    }
}
