/*
 * Options for the bearer middleware, which override only the inherited logger property and add no
 * other settings.
 */
using NorbeVex.Security.Options;
using Microsoft.Owin.Logging;

namespace NorbeVex.Security.Options.BearerAuthentication
{
    public class CelloBearerAuthenticationOptions : CelloMiddlewareOptions
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        public override ILogger Logger { get; set; }
    }
}
