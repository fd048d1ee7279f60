namespace NorbeVex.Security.Options
{
    using Microsoft.Owin.Logging;

    /// <summary>
    /// Cellobearerauthenticationoptions
    /// </summary>
    public class CelloBearerAuthenticationOptions
    {
        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        public ILogger Logger { get; set; }
    }
}
