/*
 * Maps a JSON user-info document onto a UserProfile. For each field it tries a camelCase property
 * name first and an underscore-separated name second. Only ParseFullProfile reads its input; the
 * section parsers return null. Any parse failure is reported to ProfileLogger on a background
 * task, and the method then returns null, so callers must handle a null profile.
 */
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
    public class DefaultUserProfileParser : IProfileParser
    {
        /// <summary>
        /// Like the other section parsers, this returns null for any input.
        /// </summary>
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

        public UserProfile ParseFullProfile(string profileContent)
        {
            UserProfile profile = null;

            try
            {
                // JObject.Parse throws on text that is not JSON or whose root is not an object,
                // for example an array. That sends control to the catch block and leaves profile
                // null.
                var userNode = JObject.Parse(profileContent);
                // The ?? fallback runs only when the first property is absent, because
                // GetPropertyValue returns a string for any present property. For example,
                // {"user_id":"42"} gives Id "42", while {"id":"7","user_id":"42"} gives "7". Name
                // and DisplayName read the same pair of properties.
                profile = new UserProfile
                {
                    // Personal information (the authorization server's user info names after ??):
                    Id = userNode.GetPropertyValue("id") ?? userNode.GetPropertyValue("user_id"),
                    DisplayName = userNode.GetPropertyValue("displayName") ?? userNode.GetPropertyValue("user_name"),
                    Name = userNode.GetPropertyValue("displayName") ?? userNode.GetPropertyValue("user_name"),
                    FirstName = userNode.GetPropertyValue("givenName") ?? userNode.GetPropertyValue("given_name"),
                    LastName = userNode.GetPropertyValue("familyName") ?? userNode.GetPropertyValue("family_name"),
                    ProfileUrl = userNode.GetPropertyValue("url"),

                    // Contact information:
                    Email = userNode.GetPropertyValue("email") ?? userNode.GetPropertyValue("user_email"),

                    // Tenancy
                    TenantId = userNode.GetPropertyValue("tenantId"),
                    ClientId = userNode.GetPropertyValue("client_id"),

                    // Roles
                    Role = userNode.GetPropertyValue("rights") ?? userNode.GetPropertyValue("user_roles"),
                    Scope = userNode.GetPropertyValue("scope") ?? userNode.GetPropertyValue("scopes"),
                };
            }
            catch (Exception ex)
            {
                // The log call runs on an unawaited thread-pool task, so the method returns
                // without waiting for the write.
                Task.Run(() => ProfileLogger.WriteCore(TraceEventType.Error, 0, null, ex, null));
            }

            return profile;
        }

        /// <summary>
        /// Read only in the failure path of ParseFullProfile.
        /// </summary>
        public ILogger ProfileLogger {get;set;}
    }
}
