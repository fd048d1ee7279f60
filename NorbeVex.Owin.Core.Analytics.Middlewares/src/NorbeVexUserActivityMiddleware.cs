/*
 * Records an activity entry for the signed-in user after the rest of the pipeline has handled each
 * request. Next runs first, so the entry is written only after downstream middleware finish. The
 * user comes from Thread.CurrentPrincipal and UserIdentity.UserId, and the service is resolved
 * through ServiceLocator. Failures while recording go to trace and to the logger and are not
 * rethrown, so they do not reach the caller.
 */
using NorbeVex.Library;
using NorbeVex.Owin.Core.Analytics.Middlewares.Options;
using NorbeVex.ServiceContracts.UserManagement;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace NorbeVex.Owin.Core.Analytics.Middlewares
{
    public class NorbeVexUserActivityMiddleware : OwinMiddleware
    {
        private readonly UserActivityOptions Options;
        private readonly ILogger _logger;

        public NorbeVexUserActivityMiddleware(OwinMiddleware next, global::Owin.IAppBuilder app, UserActivityOptions options) : base(next)
        {
            // A logger supplied in options is used; otherwise one is created from the app builder.
            if (options.Logger == null)
            {
                this._logger = app.CreateLogger<NorbeVexUserActivityMiddleware>();
            }
            else
            {
                this._logger = options.Logger;
            }
            this.Options = options;
        }
        public override async Task Invoke(IOwinContext context)
        {
            // calling the other middleware
            await Next.Invoke(context);
            try
            {
                // Each check guards the next one, so a missing or unauthenticated principal is
                // skipped and nothing is recorded.
                if (Thread.CurrentPrincipal != null && Thread.CurrentPrincipal.Identity != null && Thread.CurrentPrincipal.Identity.IsAuthenticated)
                {
                    // logging user activity
                    await ServiceLocator.Resolve<IUserActivityService>().AddUserActivityAsync(UserIdentity.UserId);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(Resources.Exp_UserActivityException + ex.ToString());
                this._logger.WriteError(Resources.Exp_UserActivityException, ex);
            }
        }

    }
}
