/*
 * Completes missing options when the middleware is built and creates one HttpClient, which the
 * middleware keeps for its lifetime. Every request then gets a fresh handler that shares that
 * client and the logger. The defaults must be filled in by the constructor before any handler
 * reads the options.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Provider;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.DataHandler;
using Microsoft.Owin.Security.DataProtection;
using Microsoft.Owin.Security.Infrastructure;
using Owin;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
    public partial class GenericOAuth2AuthenticationMiddleware : AuthenticationMiddleware<GenericOAuth2AuthenticationOptions>
    {
        private readonly ILogger _logger;
        /// <summary>
        /// This one client is handed to every handler, so it is shared across concurrent requests.
        /// </summary>
        private readonly HttpClient _httpClient;
        
        public GenericOAuth2AuthenticationMiddleware(OwinMiddleware next, IAppBuilder app, GenericOAuth2AuthenticationOptions options)
            : base(next, options)
        {
            _logger = app.CreateLogger<GenericOAuth2AuthenticationMiddleware>();

            if (Options.Provider == null)
            {
                Options.Provider = new GenericOAuth2AuthenticationProvider();
            }
            if (Options.StateDataFormat == null)
            {
                // State protected under these three purposes can only be read by a protector with
                // the same purposes, so changing any of them makes state that was already issued
                // unreadable.
                var dataProtecter = app.CreateDataProtector(typeof(GenericOAuth2AuthenticationMiddleware).FullName,
                                                                Options.AuthenticationType, "v1.0");
                Options.StateDataFormat = new PropertiesDataFormat(dataProtecter);
            }
            if (string.IsNullOrEmpty(Options.SignInAsAuthenticationType))
            {
                Options.SignInAsAuthenticationType = app.GetDefaultSignInAsAuthenticationType();
            }

            // The buffer limit is 1024 * 1024 * 10 = 10,485,760 bytes, so larger back-channel
            // responses fail to load.
            _httpClient = new HttpClient(ResolveHttpMessageHandler(Options))
            {
                Timeout = Options.BackchannelTimeout,
                MaxResponseContentBufferSize = 1024 * 1024 * 10
            }; 
        }

        protected override AuthenticationHandler<GenericOAuth2AuthenticationOptions> CreateHandler()
        {
            return new GenericOAuth2AuthenticationHandler(_httpClient,_logger);
        }
    }
}
