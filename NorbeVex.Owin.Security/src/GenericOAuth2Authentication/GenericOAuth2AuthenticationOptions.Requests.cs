namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
    /// <summary>
    /// How the requests to the identity provider are shaped.
    /// </summary>
    public partial class GenericOAuth2AuthenticationOptions
    {
        private bool? _includeClientIdInProfileRequests;

        /// <summary>
        /// OAuth2 (the default) reads the user from the user info endpoint; OpenIdConnect1 reads
        /// it from the id token that the token endpoint returns.
        /// </summary>
        public OperationalMode Mode { get; set; }

        /// <summary>
        /// Leaves the scope parameter out of the authorize request, for providers that refuse it.
        /// </summary>
        public bool SkipScopeInRequests { get; set; }

        /// <summary>
        /// Sends the state back to the token endpoint with the code.
        /// </summary>
        public bool IncludeStateInTokenRequests { get; set; }

        /// <summary>
        /// Adds client_id to the user info request, which the authorization server asks for.
        /// True unless set otherwise.
        /// </summary>
        public bool IncludeClientIdInProfileRequests
        {
            get { return _includeClientIdInProfileRequests ?? true; }
            set { _includeClientIdInProfileRequests = value; }
        }
    }
}
