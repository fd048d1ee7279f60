/*
 * Adds three authentication middlewares (bearer, basic and cookie) to an OWIN pipeline through
 * extension methods on IAppBuilder. Each method throws ArgumentNullException if the builder or the
 * options are null. It then calls builder.Use with the middleware type, passing the builder and
 * the options as extra constructor arguments. The order in which a caller invokes these methods
 * sets the order in which the middlewares run for each request.
 */
using NorbeVex.Security.Middlewares;
using NorbeVex.Security.Middlewares.BearerAuthentication;
using NorbeVex.Security.Options.BasicAuthentication;
using NorbeVex.Security.Options.BearerAuthentication;
using NorbeVex.Security.Options.CookieAuthentication;
using Owin;
using System;

namespace NorbeVex.Security.Extensions
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder UseCelloBearerAuthentication(this IAppBuilder builder, CelloBearerAuthenticationOptions options)
        {
            if (builder is null)
            {
                throw new ArgumentNullException("appbuilder cannot be null");
            }

            if (options is null)
            {
                throw new ArgumentNullException("options cannot be null");
            }

            // OWIN creates the type with the next middleware as the first constructor argument,
            // followed by builder and options. This matches the bearer middleware constructor
            // (next, app, options).
            return builder.Use(typeof(Middlewares.BearerAuthentication.CelloBearerAuthenticationMiddleware), builder, options);
        }

        public static IAppBuilder UseCelloBasicAuthentication(this IAppBuilder builder, CelloBasicAuthenticationOptions options)
        {
            if (builder is null)
            {
                throw new ArgumentNullException("appbuilder cannot be null");
            }

            if(options is null)
            {
                throw new ArgumentNullException("options cannot be null");
            }

            // Same registration pattern for the basic middleware; its constructor must accept
            // (next, builder, options) in that order.
            return builder.Use(typeof(CelloBasicAuthenticationMiddleware), builder, options);
        }

        public static IAppBuilder UseCelloCookieAuthentication(this IAppBuilder builder, CelloCookieAuthenticationOptions options)
        {
            if (builder is null)
            {
                throw new ArgumentNullException("appbuilder cannot be null");
            }

            if(options is null)
            {
                throw new ArgumentNullException("options cannot be null");
            }

            return builder.Use(typeof(CelloCookieAuthenticationMiddleware), builder, options);
        }
    }
}
