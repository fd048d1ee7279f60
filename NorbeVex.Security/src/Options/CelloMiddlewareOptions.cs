using Microsoft.Owin;
using Microsoft.Owin.Logging;

namespace NorbeVex.Security.Options
{
    /// <summary>
    /// Options basse type for cello owin middleware implementation
    /// </summary>
    public abstract class CelloMiddlewareOptions
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        public virtual ILogger Logger { get; set; }
    }
}
