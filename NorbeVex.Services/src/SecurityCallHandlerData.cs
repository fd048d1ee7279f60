using System;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection.Configuration;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace NorbeVex.Services
{
    /// <summary>
    /// Declares the Attribute used to configuring the Security Call Handler.
    /// </summary>
    [AssemblerAttribute(typeof(SecurityCallHandlerAssembler))]
    public class SecurityCallHandlerData : CallHandlerData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityCallHandlerData"/> class.
        /// </summary>
        public SecurityCallHandlerData() { }

    }

    /// <summary>
    /// This is the Security Call Handler Assembler class.
    /// </summary>
    public class SecurityCallHandlerAssembler : IAssembler<ICallHandler, CallHandlerData>
    {

        /// <summary>
        /// Assembles Security Call Handler.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectConfiguration">The container configuration object.</param>
        /// <param name="configurationSource">The configuration source.</param>
        /// <param name="reflectionCache">The reflection cache.</param>
        /// <returns>Security Call Handler</returns>
        public ICallHandler Assemble(IBuilderContext context, CallHandlerData objectConfiguration, IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache)
        {
            // The cast throws InvalidCastException if the configuration element is not
            // SecurityCallHandlerData; the result is never read, so the cast only checks the type.
            // The handler takes no settings from configuration, so every assembled instance is a
            // fresh, identical SecurityCallHandler.
            SecurityCallHandlerData callHandlerData = (SecurityCallHandlerData)objectConfiguration;
            return new SecurityCallHandler();
        }
    }

}
