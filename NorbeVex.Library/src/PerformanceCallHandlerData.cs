using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection.Configuration;
using Microsoft.Practices.Unity.InterceptionExtension;
using Microsoft.Practices.ObjectBuilder2;

namespace NorbeVex.Library
{
    /// <summary>
    /// Configuration data for the <see cref="PerformanceCallHandler"/>.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This may be instantiated via configuration magic.")]
    [AssemblerAttribute(typeof(PerformanceCallHandlerAssembler))]
    public class PerformanceCallHandlerData : CallHandlerData
    {

    }

    
    /// <summary>
    /// Assembler for <see cref="PerformanceCallHandler"/> objects.
    /// </summary>
    public class PerformanceCallHandlerAssembler : IAssembler<ICallHandler, CallHandlerData>
    {
        #region IAssembler<ICallHandler, CallHandlerData> Members

        /// <summary>
        /// Creates an <see cref="PerformanceCallHandler"/> instance.
        /// </summary>
        /// <param name="context">Unused.</param>
        /// <param name="objectConfiguration">Information describing the <see cref="PerformanceCallHandler"/> instance to create.</param>
        /// <param name="configurationSource">Unused.</param>
        /// <param name="reflectionCache">Unused.</param>
        /// <returns>A <see cref="PerformanceCallHandler"/> instance.</returns>
        public ICallHandler Assemble(IBuilderContext context,
                                     CallHandlerData objectConfiguration,
                                     IConfigurationSource configurationSource,
                                     ConfigurationReflectionCache reflectionCache)
        {
            // The cast throws InvalidCastException if the configured data is not
            // PerformanceCallHandlerData; the data carries no settings, so it is not used further.
            PerformanceCallHandlerData data = (PerformanceCallHandlerData)objectConfiguration;
            // A new handler is created for each assembly, with no state taken from configuration.
            ICallHandler handler = new PerformanceCallHandler();
            return handler;
        }
        #endregion
    }
}
