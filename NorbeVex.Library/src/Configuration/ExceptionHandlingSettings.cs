/*
 * Adds an exceptionSeverity collection to the Enterprise Library exception-handling settings
 * section, where each named ExceptionSeverityData entry carries a policyName string; both
 * properties go straight through the configuration indexer under their attribute keys, with no
 * defaults or checks.
 */
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;

namespace NorbeVex.Library.Configuration
{
    /// <summary>
    /// The class has the same simple name as its base, so the base is written fully qualified; an
    /// unqualified name here would refer to this class itself.
    /// </summary>
    public class ExceptionHandlingSettings : Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration.ExceptionHandlingSettings
    {
        private const string exceptionSeverityProperty = "exceptionSeverity";

        public ExceptionHandlingSettings() : base()
        {
        }

        [ConfigurationProperty(exceptionSeverityProperty)]
        public NamedElementCollection<ExceptionSeverityData> ExceptionSeverity
        {
            get { return (NamedElementCollection<ExceptionSeverityData>)this[exceptionSeverityProperty]; }
        }
    }

    public class ExceptionSeverityData : NamedConfigurationElement
    {
        private const string exceptionPolicyProperty = "policyName";

        public ExceptionSeverityData() : base()
        {
        }

        public ExceptionSeverityData(string name) : base(name)
        {
        }

        [ConfigurationProperty(exceptionPolicyProperty)]
        public string PolicyName
        {
            get { return (string)this[exceptionPolicyProperty]; }
            set { this[exceptionPolicyProperty] = value; }
        }
    }
}
