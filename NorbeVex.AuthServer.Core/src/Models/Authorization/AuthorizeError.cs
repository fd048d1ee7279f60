namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    using System;

    /// <summary>
    /// Error returned from authorize. Error holds the protocol error code and ErrorType the local
    /// category.
    /// </summary>
    [Serializable()]
    public class AuthorizeError
    {
        public ErrorTypes ErrorType { get; set; }

        /// <summary>
        ///  This value MUST be one of the values registered in Table 3: OAuth Extensions Error Registry [13] of the OAuth 2.0 specification [10]. 
        /// This is the primary error code to be used by the application programmer and is not intended to be shown to the resource owner.
        /// </summary>
        public string Error { get; set; }

        public string ResponseMode { get; set; }

        /// <summary>
        /// OPTIONAL. This is the web page that describes the error and offers remedies. The form URI MUST use a scheme registered in [14] or be of scheme "http" or "https". 
        /// </summary>
        public Uri ErrorUri { get; set; }

        /// <summary>
        /// Echoed back from the request so the client can match the reply to its own request.
        /// </summary>
        public string State { get; set; }

    }
}
