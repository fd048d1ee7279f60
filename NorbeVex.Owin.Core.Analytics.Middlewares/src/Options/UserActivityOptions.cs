using Microsoft.Owin.Logging;
namespace NorbeVex.Owin.Core.Analytics.Middlewares.Options
{
    /// <summary>
    /// IsEnabled is not read by the middleware shown; a null Logger falls back to one created from
    /// the app builder.
    /// </summary>
    public class UserActivityOptions
    {
        /// <summary>
        /// If true, Activities will be logged; otherwise, not logging. Default value is false.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Specify your custom logger to be used for logging activities
        /// </summary>
        public ILogger Logger { get; set; }
    }
}
