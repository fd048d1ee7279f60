using System;
using Owin;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
    public static class GenericOAuth2AuthenticationExtensions
    {
        /// <summary>
        /// Adds a generic OAuth2 sign-in to the pipeline; one call per provider, each with its own
        /// authentication type.
        /// </summary>
        public static IAppBuilder UseGenericOAuth2Authentication(this IAppBuilder app, GenericOAuth2AuthenticationOptions options)
        {
            if (app == null)
            {
                throw new ArgumentNullException("app");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            return app.Use(typeof(GenericOAuth2AuthenticationMiddleware), app, options);
        }
    }
}
