// Stand-in for Enterprise Library's logging configuration (Microsoft.Practices.EnterpriseLibrary.Logging.Configuration),
// in its plainest form:
//   <loggingConfiguration defaultCategory="General">
//     <listeners><add name="File" type="...FlatFileTraceListener, Microsoft.Practices.EnterpriseLibrary.Logging" fileName="trace.log" /></listeners>
//     <categorySources><add name="General"><listeners><add name="File" /></listeners></add></categorySources>
//   </loggingConfiguration>
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class LoggingSettings : ConfigurationSection
    {
        public const string SectionName = "loggingConfiguration";

        [ConfigurationProperty("defaultCategory")]
        public string DefaultCategory
        {
            get { return (string)this["defaultCategory"]; }
            set { this["defaultCategory"] = value; }
        }

        [ConfigurationProperty("listeners")]
        public NamedElementCollection<TraceListenerData> TraceListeners
        {
            get { return (NamedElementCollection<TraceListenerData>)this["listeners"]; }
        }

        [ConfigurationProperty("categorySources")]
        public NamedElementCollection<TraceSourceData> CategorySources
        {
            get { return (NamedElementCollection<TraceSourceData>)this["categorySources"]; }
        }
    }

    /// <summary>
    /// A listener: the TraceListener class to build, and its own attributes (such as fileName).
    /// </summary>
    public class TraceListenerData : NameTypeConfigurationElement
    {
    }

    /// <summary>
    /// A category and the names of the listeners its entries go to.
    /// </summary>
    public class TraceSourceData : NamedConfigurationElement
    {
        [ConfigurationProperty("listeners")]
        public NamedElementCollection<NamedConfigurationElement> TraceListeners
        {
            get { return (NamedElementCollection<NamedConfigurationElement>)this["listeners"]; }
        }
    }
}
