/*
 * Records successful login and logout events for a claims identity through the event register
 * resolved in the static constructor. Both methods follow one path: they need an identity with
 * claims and a sub claim, resolve a tenant id either from the tenant id claim or by mapping the
 * company_code claim through the tenant service, and return quietly if any step yields nothing.
 * The event names the user as both user and subject and carries the user's details serialized to
 * XML.
 */
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using System.Linq;
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Extensions
{
    public static class EventRegistryExtensions
    {
        private static IEventRegister _eventService;
        private static ITenantService _tenantService;
        private static IUserDetailsService _userService;
        /// <summary>
        /// Runs once, on first use of the class; the three services resolved here are shared by
        /// every later call.
        /// </summary>
        static EventRegistryExtensions()
        {
            _eventService = ServiceLocator.Resolve<IEventRegister>();
            _tenantService = ServiceLocator.Resolve<ITenantService>();
            _userService = ServiceLocator.Resolve<IUserDetailsService>();

        }
        public static void RegisterLogin(this ClaimsIdentity identity)
        {
            // Event Registration for successful login
            if (identity == null
                || identity.Claims == null
                || identity.Claims.Count() < 1)
            {
                return;
            }
            // The sub claim supplies the user id; without it no event is raised.
            Claim subClaim = identity.FindFirst("sub");

            if (subClaim == null)
            {
                return;
            }

            string userid = subClaim.Value;
            string tenantid = null;
            // A tenant id claim takes precedence; company_code is consulted only when that claim
            // is absent, and then needs a lookup to become a tenant id.
            Claim t = identity.FindFirst("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid");
            if (t == null)
            {
                t = identity.FindFirst("company_code");
                if (t != null)
                {
                    tenantid = _tenantService.GetTenantIdFromTenantCode(t.Value);
                }
            }
            else
            {
                tenantid = t.Value;
            }

            // Reached with an empty id when neither claim exists, when the tenant claim value is
            // empty, or when the lookup gives null or empty; no event is registered then.
            if (string.IsNullOrEmpty(tenantid))
            {
                return;
            }

            // The subject XML is produced now from the user details for this tenant, so the event
            // holds the user's details as they stand at login.
            _eventService.RegisterEvent(new Event()
            {
                EventId = "12cda0b9-4d87-e011-a964-6c626d6bbc12", // Successful Login Event
                TenantId = tenantid,
                UserId = userid,
                SubjectId = userid,
                SubjectType = "User",
                SubjectXmlValue = _userService.GetUserDetailsByUserId(userid, tenantid).SerializeToXml()
            });
        }

        /// <summary>
        /// Same checks and tenant resolution as RegisterLogin; only the event id differs.
        /// </summary>
        public static void RegisterLogOut(this ClaimsIdentity identity)
        {
            // Event Registration for LogOut
            if (identity == null
                || identity.Claims == null
                || identity.Claims.Count() < 1)
            {
                return;
            }
            Claim subClaim = identity.FindFirst("sub");

            if (subClaim == null)
            {
                return;
            }

            string userid = subClaim.Value;
            string tenantid = null;
            Claim t = identity.FindFirst("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid");
            if (t == null)
            {
                t = identity.FindFirst("company_code");
                if (t != null)
                {
                    tenantid = _tenantService.GetTenantIdFromTenantCode(t.Value);
                }
            }
            else
            {
                tenantid = t.Value;
            }

            if (string.IsNullOrEmpty(tenantid))
            {
                return;
            }

            _eventService.RegisterEvent(new Event()
            {
                EventId = "13cda0b9-4d87-e011-a964-6c626d6bbc12", // Successful Logout Event
                TenantId = tenantid,
                UserId = userid,
                SubjectId = userid,
                SubjectType = "User",
                SubjectXmlValue = _userService.GetUserDetailsByUserId(userid, tenantid).SerializeToXml()
            });           
        }
    }
}
