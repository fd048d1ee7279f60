// Stand-in for Enterprise Library's Logger (Microsoft.Practices.EnterpriseLibrary.Logging): writes an entry to
// every listener that the loggingConfiguration section routes one of its categories to. An entry whose
// categories have no source goes to the default category's listeners.
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        private static readonly object writeLock = new object();

        public static void Write(LogEntry log)
        {
            IConfigurationSource source = new SystemConfigurationSource();
            LoggingSettings settings = (LoggingSettings)source.GetSection(LoggingSettings.SectionName);
            if (settings == null)
                throw new ConfigurationErrorsException("The " + LoggingSettings.SectionName + " section is not configured.");

            List<string> listeners = new List<string>();
            foreach (string category in log.Categories)
                AddListeners(settings.CategorySources.Get(category), listeners);
            // Here an entry whose categories match no source goes to the default category's
            // listeners, while Enterprise Library routes it to the notProcessed special source;
            // this stub also applies no filters and has no allEvents or errors sources.
            if (listeners.Count == 0)
                AddListeners(settings.CategorySources.Get(settings.DefaultCategory), listeners);

            string categories = string.Join(", ", log.Categories);
            lock (writeLock)
            {
                foreach (string name in listeners)
                {
                    TraceListenerData data = settings.TraceListeners.Get(name);
                    if (data == null)
                        throw new ConfigurationErrorsException("The trace listener '" + name + "' is not configured.");
                    using (TraceListener listener = ConfiguredObjectFactory.Create<TraceListener, TraceListenerData>(data, source))
                    {
                        listener.TraceData(new TraceEventCache(), categories, log.Severity, log.EventId, log);
                        listener.Flush();
                    }
                }
            }
        }

        private static void AddListeners(TraceSourceData category, List<string> listeners)
        {
            if (category == null)
                return;
            foreach (NamedConfigurationElement reference in category.TraceListeners)
                if (!listeners.Contains(reference.Name))
                    listeners.Add(reference.Name);
        }
    }
}
