using System;
using System.Collections.Generic;
using System.Net.Http;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication.Provider
{
    /// <summary>
    /// Hooks that shape the requests to a provider and read its answers. Each is optional: when
    /// left null the handler uses its default.
    /// </summary>
    public partial interface IGenericOAuth2AuthenticationProvider
    {
        /// <summary>True for an endpoint whose answer must be JSON (application/json).</summary>
        Func<EndpointUriTypes, bool> EnforceResponseMimeType { get; set; }

        /// <summary>Builds the token request's body from its form fields; default: form-url-encoded.</summary>
        Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> TokenRequestContent { get; set; }

        /// <summary>Reads the user info answer; default: DefaultUserProfileParser.</summary>
        Func<string, UserProfile> ParseUserProfile { get; set; }

        /// <summary>Gets the client id and the authorize request's query parameters, returns the parameters to send.</summary>
        Func<string, IDictionary<string, string>, IDictionary<string, string>> AppendAuthorizeRequestParamters { get; set; }
    }

    public partial class GenericOAuth2AuthenticationProvider
    {
        public Func<EndpointUriTypes, bool> EnforceResponseMimeType { get; set; }

        public Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> TokenRequestContent { get; set; }

        public Func<string, UserProfile> ParseUserProfile { get; set; }

        public Func<string, IDictionary<string, string>, IDictionary<string, string>> AppendAuthorizeRequestParamters { get; set; }
    }
}
