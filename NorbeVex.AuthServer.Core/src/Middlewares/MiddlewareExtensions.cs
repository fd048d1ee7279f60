/*
 * Registers EventsMiddleware in an OWIN pipeline, with the options going to its two-argument
 * constructor.
 */
namespace NorbeVex.AuthServer.Core.Middlewares
{
    using global::Owin;

    public static class MiddlewareExtensions
    {
        public static IAppBuilder UseEventsMiddleware(this IAppBuilder builder, EventsMiddlewareOptions options) => builder.Use<EventsMiddleware>(options);
    }
}
