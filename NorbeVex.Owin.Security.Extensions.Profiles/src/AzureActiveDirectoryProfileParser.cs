/*
 * Turns an Azure Active Directory user JSON document into a UserProfile through ParseFullProfile;
 * every other parse method returns null. Input that is empty or that JObject.Parse rejects is
 * logged at Error level and yields null. Otherwise each field is copied from a named JSON
 * property, and Email is filled by a fallback chain: mail, then the first otherMails entry, then
 * userPrincipalName if it passes IsValidEmail. The constructor's logger is kept in _logger and
 * exposed through ProfileLogger.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile;
using Newtonsoft.Json.Linq;
using Microsoft.Owin.Logging;
using System.Diagnostics;

namespace NorbeVex.Owin.Security.Extensions.Profiles
{
   public class AzureActiveDirectoryProfileParser : IProfileParser
    {
        private ILogger _logger;

        public AzureActiveDirectoryProfileParser(ILogger logger)
        {
            _logger = logger;
        }

        #region IProfileParser Interface Member
        public IPersonalProfile ParsePersonalProfile(string personalProfile)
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
            // Full User Profile
            if (String.IsNullOrEmpty(profileContent))
            {
                // Task.Run queues the log write and the method returns null at once without
                // awaiting it. The null or empty input itself is passed as the ArgumentException
                // paramName.
                Task.Run(() => _logger.WriteCore(TraceEventType.Error, 0, null, new ArgumentException("Profile Content is null or empty", profileContent), null));
                return null;
            }
            JObject profile = null;
            try
            {
                profile = JObject.Parse(profileContent);
            }
            catch (Exception ex)
            {
                // The exception's hash code becomes the event id, so the id varies with each
                // exception instance.
                Task.Run(() => _logger.WriteCore(TraceEventType.Error, ex.GetHashCode(), null, ex, null));
                return null;
            }
           

            // A missing or empty accountEnabled counts as enabled because "true" is substituted.
            // Text other than true or false in any casing makes Convert.ToBoolean throw
            // FormatException, which is not caught here.
            var userProfile = new UserProfile
            {
                Id = profile.GetPropertyValue("objectId"),
                IsActive = Convert.ToBoolean(String.IsNullOrEmpty(profile.GetPropertyValue("accountEnabled")) ? "true" : profile.GetPropertyValue("accountEnabled")),
                City = profile.GetPropertyValue("city"),
                Country = profile.GetPropertyValue("country"),
                Department = profile.GetPropertyValue("department"),
                DisplayName = profile.GetPropertyValue("displayName"),
                Name = profile.GetPropertyValue("displayName"),
                FirstName = profile.GetPropertyValue("givenName"),
                JobTitle = profile.GetPropertyValue("jobTitle"),
                Email = profile.GetPropertyValue("mail"),
                MailNickName = profile.GetPropertyValue("mailNickname"),
                Zip = profile.GetPropertyValue("postalCode"),
                State = profile.GetPropertyValue("state"),
                Street = profile.GetPropertyValue("streetAddress"),
                LastName = profile.GetPropertyValue("surname"),
                UserPrincipalName = profile.GetPropertyValue("userPrincipalName")
            };

            string[] otherMails = profile.GetPropertyValueArray("otherMails");
            if (otherMails != null && otherMails.Length > 0 && String.IsNullOrEmpty(userProfile.Email))
            {
                userProfile.Email = otherMails.FirstOrDefault();
            }
            // validating if email is null
            if (String.IsNullOrEmpty(userProfile.Email) && userProfile.UserPrincipalName.IsValidEmail())
            {
                userProfile.Email = userProfile.UserPrincipalName;
            }

            return userProfile;
        }

        public ILogger ProfileLogger
        {
            get { return _logger; }
        }


        public ITenancyProfile ParseTenancyProfile(string profileContent)
        {
            return null;
        }

        #endregion
    }
}
