using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.Security.Configuration;
using Microsoft.Practices.ObjectBuilder2;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// This is a configuration element that represents a AuthorizationRuleProvider.
    /// </summary>
    [AssemblerAttribute(typeof(AuthorizationRuleProviderAssembler))]
    public class AuthorizationRuleProviderData : AuthorizationProviderData
    {

        // The name of the 'rules' property
        private const string rulesProperty = "rules";

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationRuleProviderData"/> class with default settings.
        /// </summary>
        public AuthorizationRuleProviderData()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationRuleProviderData"/> class with a
        /// name and configuration data.
        /// </summary>
        /// <param name="name">Name to use in registration.</param>
        public AuthorizationRuleProviderData(string name)
            : base(name, typeof(AuthorizationRuleProvider))
        {
        }
    }
}
