using NorbeVex.Owin.Security.GenericOAuth2Authentication;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    /// <summary>
    /// Default parser for a JSON user document; only ParseFullProfile reads anything, the partial
    /// parsers return null.
    /// </summary>
    public class DefaultUserProfileParser : IProfileParser
    {
        public IPersonalProfile ParsePersonalProfile(string personalProfile)
        {
            return null;
        }

        public ITenancyProfile ParseTenancyProfile(string profileContent)
        {
            return null;
        }

        public IAddressProfile ParseAddressProfile(string addressProfile)
        {
            return null;
        }

        public IWorkProfile ParseWorkProfile(string workProfile)
        {
            return null;
        }

        public IContactProfile ParseContactProfile(string contactProfile)
        {
            return null;
        }

        /// <summary>
        /// Returns null when the content is not a JSON object or fails to parse; the error is
        /// logged rather than thrown.
        /// </summary>
        public UserProfile ParseFullProfile(string profileContent)
        {
            UserProfile profile = null;

            try
            {
                var userNode = JObject.Parse(profileContent);
                profile = new UserProfile
                {
                    // Personal information:
                    Id = userNode.GetPropertyValue("id"),
                    DisplayName = userNode.GetPropertyValue("displayName"),
                    Name = userNode.GetPropertyValue("displayName"),
                    FirstName = userNode.GetPropertyValue("givenName"),
                    LastName = userNode.GetPropertyValue("familyName"),
                    ProfileUrl = userNode.GetPropertyValue("url"),

                    // Contact information:
                    Email = userNode.GetPropertyValue("email"),

                    // Tenancy
                    TenantId = userNode.GetPropertyValue("tenantId"),
                    ClientId = userNode.GetPropertyValue("client_id"),

                    // Roles
                    Role = userNode.GetPropertyValue("rights"),
                    Scope = userNode.GetPropertyValue("scope"),
                };
            }
            catch (Exception ex)
            {
                // Logging runs on a background task, so the caller does not wait for it; a null
                // ProfileLogger fails inside that task, not here.
                Task.Run(() => ProfileLogger.WriteCore(TraceEventType.Error, 0, null, ex, null));
            }

            return profile;
        }

        public ILogger ProfileLogger {get;set;}
    }
}
