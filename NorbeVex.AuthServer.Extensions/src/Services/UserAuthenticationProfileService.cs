/*
 * Sends a user authentication profile to the auth server over HTTP and interprets the reply. Add
 * builds the target address from AppSettingHelpers, posts the profile fields as JSON and blocks on
 * the response. A body holding a non-empty GUID, or a RegistrationStatus with IsSuccessful set,
 * counts as success, and a non-success status code returns false.
 */
using NorbeVex.AuthServer.Extensions.Helpers;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Security;


namespace NorbeVex.AuthServer.Extensions.Services
{
    public class UserAuthenticationProfileService : IUserAuthenticationProfileService
    {
        /// <summary>
        /// Static, so each new instance replaces the single client that all instances share.
        /// </summary>
        static HttpClient _client;

        public UserAuthenticationProfileService()
        {
            _client = new HttpClient();
        }

        public bool Add(UserAuthenticationProfile userAuthenticationProfile)
        {
            if (userAuthenticationProfile == null)
            {
                throw new UserAuthenticationProfileException(NorbeVex_AuthServer_Extensions_ServicesResource.e_ProfileNull);
            }

            // The builder keeps the scheme, host and port of AuthServerUri and replaces its path
            // with the configured endpoint path.
            UriBuilder builder = new UriBuilder(AppSettingHelpers.AuthServerUri)
            {
                Path = AppSettingHelpers.AddUserProfileEndpointUri,
            };

            // The member names of this anonymous object become the JSON property names, so
            // renaming one changes what the server receives.
            var postMessage = new
            {
                CompanyCode = userAuthenticationProfile.CompanyCode,
                EmailId = userAuthenticationProfile.EmailId,
                Identifier = userAuthenticationProfile.Identifier,
                TenantId = userAuthenticationProfile.TenantId,
                UserName = userAuthenticationProfile.UserName,
                AuthenticationProvierId = userAuthenticationProfile.AuthenticationProvierId,
                AuthenticationTypeId = userAuthenticationProfile.AuthenticationTypeId,
                ClientId = userAuthenticationProfile.ClientId,
                ProviderIdentifier = userAuthenticationProfile.ProviderIdentifier
            };

            // .Result blocks until the request completes, and transport failures come out wrapped
            // in AggregateException.
            var response = _client.PostAsync(builder.Uri.ToString(), postMessage, new JsonMediaTypeFormatter()).Result;

            if (response.IsSuccessStatusCode)
            {
                var resultMessage = response.Content.ReadAsStringAsync().Result;

                if (resultMessage == null)
                {
                    throw new UserAuthenticationProfileException(NorbeVex_AuthServer_Extensions_ServicesResource.e_NullResponse);
                }

                Guid successId = Guid.Empty;

                // A body that parses to a non-empty GUID counts as success; any other text is
                // tried as a RegistrationStatus JSON object.
                if (resultMessage != null && Guid.TryParse(resultMessage, out successId) && successId != Guid.Empty)
                {
                    return true;
                }

                try
                {
                    var registrationStatus = JsonConvert.DeserializeObject<RegistrationStatus>(resultMessage);

                    if (registrationStatus == null)
                    {
                        throw new UserAuthenticationProfileException(NorbeVex_AuthServer_Extensions_ServicesResource.e_NullResponse);
                    }

                    return registrationStatus.IsSuccessful;
                }
                catch (Exception e)
                {
                    throw new UserAuthenticationProfileException(e.Message, e);
                }
            }

            // A non-success HTTP status returns false without reading the body.
            return false;
        }

        public int Remove(string userId, string authenticationTypeId, string providerId)
        {
            return -1;
        }

        public int Update(UserAuthenticationProfile userAuthenticationProfile)
        {
            return -1;
        }
    }
}
