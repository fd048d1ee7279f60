/*
 * Registers the user activity and product analytics middlewares on an OWIN pipeline. Both methods
 * reject a null builder or options before registering anything. Each middleware then runs at the
 * point in the pipeline where its method is called, relative to other Use calls.
 */
using NorbeVex.Owin.Core.Analytics.Middlewares.Options;
using Owin;
using System;
namespace NorbeVex.Owin.Core.Analytics.Middlewares
{
    public static class Extensions
    {
        public static global::Owin.IAppBuilder UseCelloUserActivity(this global::Owin.IAppBuilder builder, UserActivityOptions options)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("appbuilder cannot be null");
            }
            if (options == null)
            {
                throw new ArgumentNullException($"{nameof(options)} cannot be null");
            }
            // OWIN builds the middleware by reflection, passing the next middleware first and then
            // these arguments in order, so they must match the constructor (next, app, options);
            // the builder is passed along so the middleware can create a default logger.
            return builder.Use(typeof(NorbeVexUserActivityMiddleware), builder, options);
        }

        public static global::Owin.IAppBuilder UseProductAnalytics(this global::Owin.IAppBuilder builder, ProductAnalyticsOptions options)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("appbuilder cannot be null");
            }
            if (options == null)
            {
                throw new ArgumentNullException($"{nameof(options)} cannot be null");
            }
            // Only options follows next here, matching that middleware's constructor.
            return builder.Use(typeof(ProductAnalyticsMiddleware), options);
        }
    }
}
