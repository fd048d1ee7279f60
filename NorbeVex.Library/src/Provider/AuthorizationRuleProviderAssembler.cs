using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.Security;
using Microsoft.Practices.EnterpriseLibrary.Security.Configuration;
using Microsoft.Practices.ObjectBuilder2;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// This class creates a instance of <see cref="AuthorizationRuleProvider"/>  based on the provided
    /// configuration object.
    /// </summary>
    public class AuthorizationRuleProviderAssembler : IAssembler<IAuthorizationProvider, Microsoft.Practices.EnterpriseLibrary.Security.Configuration.AuthorizationProviderData>
    {
        /// <summary>
        /// <para>Creates an instance of <see cref="AuthorizationRuleProvider"/>.</para>
        /// </summary>
        /// <param name="context"><see cref="IBuilderContext" /> that represents the current building process.</param>
        /// <param name="objectConfiguration">Configuration object describing the object to create.</param>
        /// <param name="configurationSource">Source for additional configuration information should it be needed.</param>
        /// <param name="reflectionCache"><para>The <see cref="ConfigurationReflectionCache"/> created during the current
        /// building process.</para></param>
        /// <returns><para>A fully initialized <see cref="IAuthorizationProvider"/> implementation.</para></returns>
        public IAuthorizationProvider Assemble(IBuilderContext context, Microsoft.Practices.EnterpriseLibrary.Security.Configuration.AuthorizationProviderData objectConfiguration, Microsoft.Practices.EnterpriseLibrary.Common.Configuration.IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache)
        {
            // The configuration object is not read, so every instance is built with no settings
            // from its element.
            IAuthorizationProvider rp = new AuthorizationRuleProvider();
            return rp;
        }
    }
}
