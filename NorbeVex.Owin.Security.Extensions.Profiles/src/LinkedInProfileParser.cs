/*
 * Maps a LinkedIn member JSON document onto a UserProfile in ParseFullProfile; every other parse
 * method returns null. Empty input returns null without writing a log entry. Unparseable JSON is
 * logged at Error level, and because the catch does not return, it also reaches the null check,
 * which logs a Critical entry before returning null. A parse failure therefore writes two log
 * entries, each queued through Task.Run and not awaited.
 */
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile;
using Microsoft.Owin.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;

using System.Threading.Tasks;

namespace NorbeVex.Owin.Security.Extensions.Profiles
{
    public class LinkedInProfileParser : IProfileParser
    {
        private ILogger _logger;

        /// <summary>
        /// The logger is stored as given, and ParseFullProfile's failure paths call WriteCore on
        /// it.
        /// </summary>
        public LinkedInProfileParser(ILogger logger)
        {
            _logger = logger;
        }

        public ILogger ProfileLogger
        {
            get
            {
                return _logger;
            }
        }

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

        public ITenancyProfile ParseTenancyProfile(string profileContent)
        {
            return null;
        }

        public UserProfile ParseFullProfile(string profileContent)
        {
            if (String.IsNullOrEmpty(profileContent))
            {
                return null;
            }
            JObject profile = null;
            try
            {
                profile = JObject.Parse(profileContent);
            }
            catch (Exception ex)
            {
                // Unlike in the Azure parser, the parser instance is passed here as the log state.
                Task.Run(() => _logger.WriteCore(TraceEventType.Error, ex.GetHashCode(), this, ex, null));
            }
            if (profile == null)
            {
                // After logging, null is returned instead of building a profile from a null object.
                Task.Run(() => _logger.WriteCore(TraceEventType.Critical, 0, null, new ArgumentNullException("User Profile is null"), null));
                return null;
            }
            // Email and UserPrincipalName both come from emailAddress, and Name and DisplayName
            // both come from formattedName. Country is read from the location property, and the
            // hyphenated public-profile-url key fills ProfileUrl.
            var userProfile = new UserProfile
            {
                Id = profile.GetPropertyValue("id"),
                DisplayName = profile.GetPropertyValue("formattedName"),
                Name = profile.GetPropertyValue("formattedName"),
                FirstName = profile.GetPropertyValue("firstName"),
                Email = profile.GetPropertyValue("emailAddress"),
                Country = profile.GetPropertyValue("location"),
                LastName = profile.GetPropertyValue("lastName"),
                UserPrincipalName = profile.GetPropertyValue("emailAddress"),
                ProfileUrl = profile.GetPropertyValue("public-profile-url")
            };
            // validating if email is null
            if (String.IsNullOrEmpty(userProfile.Email) && userProfile.UserPrincipalName.IsValidEmail())
            {
                userProfile.Email = userProfile.UserPrincipalName;
            }
            return userProfile;

        }
    }
}
