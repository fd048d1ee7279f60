/*
 * Adds the admin authentication middleware to the OWIN pipeline. OWIN passes the options to its
 * constructor after the next middleware.
 */
using Owin;

namespace NorbeVex.AuthServer.Core.Middlewares
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder UseAdminAuthenticationMiddleware(this IAppBuilder builder, AdminAuthenticationOptions options)
        {
            return builder.Use<AdminAuthenticationMiddleware>(options);
        }
    }
}
