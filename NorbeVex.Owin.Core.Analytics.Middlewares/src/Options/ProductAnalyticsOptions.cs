/*
 * Holds the product analytics middleware settings: an enable flag and a trace level.
 */
using System.Diagnostics;

namespace NorbeVex.Owin.Core.Analytics.Middlewares.Options
{
    public class ProductAnalyticsOptions
    {
        public bool IsEnabled { get; set; }
        public TraceLevel Level { get; set; }
    }
}
