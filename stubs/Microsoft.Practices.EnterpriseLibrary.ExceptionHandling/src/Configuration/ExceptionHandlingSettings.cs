// Stand-in for Enterprise Library's exception handling configuration (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration),
// in its plainest form:
//   <exceptionHandling>
//     <exceptionPolicies><add name="GlobalExceptionLogger"><exceptionTypes>
//       <add name="All" type="System.Exception, mscorlib" postHandlingAction="None"><exceptionHandlers>
//         <add name="Log" type="Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Logging.LoggingExceptionHandler, Microsoft.Practices.EnterpriseLibrary.ExceptionHandling" logCategory="General" />
//       </exceptionHandlers></add>
//     </exceptionTypes></add></exceptionPolicies>
//   </exceptionHandling>
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration
{
    public class ExceptionHandlingSettings : ConfigurationSection
    {
        public const string SectionName = "exceptionHandling";

        [ConfigurationProperty("exceptionPolicies")]
        public NamedElementCollection<ExceptionPolicyData> ExceptionPolicies
        {
            get { return (NamedElementCollection<ExceptionPolicyData>)this["exceptionPolicies"]; }
        }
    }

    public class ExceptionPolicyData : NamedConfigurationElement
    {
        [ConfigurationProperty("exceptionTypes")]
        public NamedElementCollection<ExceptionTypeData> ExceptionTypes
        {
            get { return (NamedElementCollection<ExceptionTypeData>)this["exceptionTypes"]; }
        }
    }

    /// <summary>
    /// The exception type a policy entry applies to, what follows its handlers, and the handlers.
    /// </summary>
    public class ExceptionTypeData : NameTypeConfigurationElement
    {
        [ConfigurationProperty("postHandlingAction", DefaultValue = PostHandlingAction.NotifyRethrow)]
        public PostHandlingAction PostHandlingAction
        {
            get { return (PostHandlingAction)this["postHandlingAction"]; }
            set { this["postHandlingAction"] = value; }
        }

        [ConfigurationProperty("exceptionHandlers")]
        public NamedElementCollection<ExceptionHandlerData> ExceptionHandlers
        {
            get { return (NamedElementCollection<ExceptionHandlerData>)this["exceptionHandlers"]; }
        }
    }

    /// <summary>
    /// A handler: the IExceptionHandler class to build, and its own attributes.
    /// </summary>
    public class ExceptionHandlerData : NameTypeConfigurationElement
    {
    }

    public enum PostHandlingAction
    {
        None,
        NotifyRethrow,
        ThrowNewException
    }
}
