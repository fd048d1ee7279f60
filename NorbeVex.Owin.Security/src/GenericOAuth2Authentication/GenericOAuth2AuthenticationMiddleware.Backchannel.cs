/*
 * Picks the HTTP handler the backchannel client sends through: the options' own handler, else a
 * new WebRequestHandler. When a certificate validator is configured, it is hooked into that
 * handler's server certificate callback.
 */
using System;
using System.Net.Http;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
    public partial class GenericOAuth2AuthenticationMiddleware
    {
        /// <summary>
        /// The options' handler, else a WebRequestHandler; a pinned certificate validator checks
        /// the provider's certificate on it.
        /// </summary>
        private static HttpMessageHandler ResolveHttpMessageHandler(GenericOAuth2AuthenticationOptions options)
        {
            var handler = options.BackchannelHttpHandler ?? new WebRequestHandler();

            if (options.BackchannelCertificateValidator != null)
            {
                var webRequestHandler = handler as WebRequestHandler;
                if (webRequestHandler == null)
                {
                    // Only a WebRequestHandler exposes that callback, so any other handler
                    // combined with a validator throws, rather than leaving the validator unused.
                    throw new InvalidOperationException("BackchannelCertificateValidator needs a BackchannelHttpHandler that is a WebRequestHandler.");
                }
                webRequestHandler.ServerCertificateValidationCallback = options.BackchannelCertificateValidator.Validate;
            }

            return handler;
        }
    }
}
