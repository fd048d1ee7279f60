// Stand-in for Enterprise Library's FlatFileTraceListener (Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners):
// appends entries to the file its "fileName" attribute names, relative to the application's folder.
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public class FlatFileTraceListener : TextWriterTraceListener
    {
        public FlatFileTraceListener(NameValueCollection attributes)
            : base(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, attributes["fileName"] ?? "trace.log"))
        {
        }
    }
}
