using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Caching;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Services.Throttling;

namespace NorbeVex.AuthServer.Core.Security.MessageHandlers
{
    /// <summary>
    /// Message handler that allows us to add incoming request throttling. This implementation is very simple and can throttle clients based on a quota set per configured time window.
    /// Given the increased potential of attacks on an identity infrastructure including flooding of the endpoints this should help to provide some resistance to these attacks.
    /// The <see href="http://msdn.microsoft.com/en-us/magazine/dn451439.aspx">Throttling in Microsoft ASP.NET Web API (MSDN Magazine January 2014)</see> article is well worth reading for more details regarding this handler.
    /// </summary>
    public class ThrottlingHandler : DelegatingHandler
    {
        /// <summary>
        /// Loaded once per process on first construction and shared by every handler instance;
        /// later config changes are not picked up.
        /// </summary>
        private static List<ThrottleConfiguration> _throttleConfig;
        private static string _throttlingLimit = "throttledvalue";
        private static long _throttleWindow = 0;

        public ThrottlingHandler()
        {
            if (_throttleConfig == null)
            {
                _throttleConfig = ThrottlingConfigProvider.GetConfiguration();
            }

            // Zero means unset, so a configured window of zero makes every construction read the
            // setting again.
            if (_throttleWindow == 0)
            {
                _throttleWindow = AppSettingHelpers.GetValue<long>("ThrottleWindow");
            }
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var ipAddress = RequestHelpers.IpAddress(request);
            // A requestor with no resolvable address is refused before any endpoint or identity
            // check.
            if (String.IsNullOrEmpty(ipAddress))
            {
                return request.CreateErrorResponse(HttpStatusCode.Forbidden, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_RequestorIdentificationFailed));
            }

            string userName = null;
            string userId = null;
            if (Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                // Current authenticated user name
                userName = Thread.CurrentPrincipal.Identity.Name;

                // Current authenticated user id
                if (Thread.CurrentPrincipal.Identity is ClaimsIdentity)
                {
                    // The "sub" claim supplies the user id; without it only the address and name
                    // can match a throttle entry.
                    var claim = ((ClaimsIdentity)Thread.CurrentPrincipal.Identity).FindFirst("sub");

                    if (claim != null && !String.IsNullOrEmpty(claim.Value))
                    {
                        userId = claim.Value;
                    }

                    // A non-empty "name" claim overrides the identity name, so throttle entries
                    // must use the claim value when it exists.
                    var nameClaim = ((ClaimsIdentity)Thread.CurrentPrincipal.Identity).FindFirst("name");

                    //Name claim is always preferable
                    if (nameClaim != null && !String.IsNullOrEmpty(nameClaim.Value))
                    {
                        userName = nameClaim.Value;
                    }
                }
            }

            // Identity process - first is to check if the endpoint is being throttled. If that is the case then the ip address, user id or 
            // user name of the requestor is then checked to see if that is being throttled. If they are being throttled then we will check the quota store
            // to see if the quota has been exceeded. If it has then the 403 response will be returned otherwise we will update the 
            // current quota and allow the request to continue into the API.
            var throttleForEndpoint = _throttleConfig.Where(tc => tc.Uri.EqualsIgnoreCase(request.RequestUri.AbsolutePath)).ToList();

            if (throttleForEndpoint == null || throttleForEndpoint.Count < 1) // if the endpoint is not throttled, move on to next.
            {
                return await base.SendAsync(request, cancellationToken);
            }

            ThrottleConfiguration mostRestrictiveThrottle = null;
            long lastRestrictedLimit = 0;
            mostRestrictiveThrottle = throttleForEndpoint[0];

            bool limitMatched = false;
            foreach (var t in throttleForEndpoint)
            {
                // Only consider entries whose limit is greater than the last matched limit
                if (t.Limit > lastRestrictedLimit)
                {
                    // Any one of address, user id or user name is enough to match an entry.
                    if (t.IpAddress.EqualsIgnoreCase(ipAddress) || t.UserId.EqualsIgnoreCase(userId) || t.UserName.EqualsIgnoreCase(userName))
                    {
                        limitMatched = true;
                        lastRestrictedLimit = t.Limit;
                        mostRestrictiveThrottle = t;
                    }
                }
            }

            //If no limit matched the requestor, continue
            if (!limitMatched)
            {
                return await base.SendAsync(request, cancellationToken);
            }

            //At this point at least one limit applies to the requestor.
            var quotaUsed = CacheFactory.Get<long>(_throttlingLimit);

            // The cache key is one fixed string, so the counter is shared by all requestors and
            // endpoints rather than kept per client.
            if (!CacheFactory.Contains(_throttlingLimit))
            {
                // The first request starts the count at zero and fixes its expiry; updates keep
                // that expiry, so the window runs from the first counted request.
                CacheFactory.Add<long>(_throttlingLimit, 0, DateTime.Now.AddSeconds(_throttleWindow));
            }
            else
            {
                CacheFactory.Update(_throttlingLimit, (quotaUsed + 1));
            }

            // Strictly greater: with limit 3 the counts 0 to 3 pass, so a fifth request inside the
            // window is the first refused.
            if (quotaUsed > mostRestrictiveThrottle.Limit)
            {
                return request.CreateErrorResponse(HttpStatusCode.Forbidden, AuthServerResourceManager.GetResourceString("Exception_ServerFullyThrottled"));
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
