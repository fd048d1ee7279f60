/*
 * Fetches the "RuleProvider" authorization provider on first use and keeps it in a static field,
 * so later calls return that same instance without asking the factory again.
 */
using Microsoft.Practices.EnterpriseLibrary.Security;

namespace NorbeVex.Library.Factories
{
    public static class AuthorizationProviderFactory
    {
        static IAuthorizationProvider _ruleProvider;

        public static IAuthorizationProvider GetAuthorizationProvider()
        {
            return _ruleProvider
                ?? (_ruleProvider = AuthorizationFactory.GetAuthorizationProvider("RuleProvider"));
        }
    }
}
