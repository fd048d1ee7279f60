/*
 * Writes per-user login provider settings when a user is created. The typed insert overload looks
 * up the new user's tenant clients for "InternalWeb" and reads the tenant's "IdProviders" setting.
 * It then maps every client Id to that value and saves the map as JSON in the user's settings. The
 * other post-processor hooks do nothing and report success.
 */
using NorbeVex.Model.UserManagement;
using NorbeVex.Services;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Dynamic;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;
using NorbeVex.AuthServer.Client.Extensions;
using NorbeVex.AuthServer.Core.Ancilliary;
using System.ComponentModel.DataAnnotations;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceProxies.SettingsManagement;
using Newtonsoft.Json;

namespace NorbeVexWebClient.Services
{
    /// <summary>
    /// Post Processor class
    /// </summary>
    public class UserPostProcessor : IPostProcessorProvider
    {
        /// <summary>
        /// Like the delete, permanent delete, update and generic insert hooks below, this does no
        /// work and always reports success.
        /// </summary>
        public bool PostProcessorActivate(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorDelete(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        /// <summary>
        /// Post processors the insert.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="userEntity">The user entity.</param>
        /// <returns></returns>
        public bool PostProcessorInsert(string userId, UserDetails userEntity)
        {
            // Result blocks the current thread until the async client search finishes.
            var providers = ClientService.SearchClientsAsync(userEntity.MembershipDetails.TenantCode.ToGuid(), "InternalWeb").Result;

            // If there are no clients, or no IdProviders setting, nothing is saved, but the insert
            // still counts as successful.
            if (providers.IsNullOrEmpty())
                return true;

            var settings = TenantSettingsProxy.GetTenantSettings(userEntity.MembershipDetails.TenantCode);

            var idprovider = settings.GetValue("IdProviders");

            if (string.IsNullOrEmpty(idprovider))
                return true;

            var usersettings = new Dictionary<string, Dictionary<string, string>>();

            // The outer map has one entry keyed by tenant code, and its inner map gives every
            // client Id the same provider value. ToDictionary throws if two clients share an Id.
            // For example, tenant T with clients A and B and provider P gives
            // {"T":{"A":"P","B":"P"}}.
            usersettings.Add(userEntity.MembershipDetails.TenantCode, providers.ToDictionary(cd => (cd.TryGetStringValue("Id")), cd => idprovider));

            var json = JsonConvert.SerializeObject(usersettings);

            // The JSON is stored under the single attribute LoginProvider for the new user, and
            // the change is recorded as added by the current identity's user id.
            UserSettingsProxy.UpdateUserSettings(new UserSettings()
            {
                AddedBy = NorbeVex.Library.UserIdentity.UserId,
                Setting = new Settings()
                {
                    Attributes = new Dictionary<string, string>() { { "LoginProvider", json } }
                },
                UserId = userEntity.Identifier
            });

            return true;
        }

        public bool PostProcessorInsert(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorPermanentDelete(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorUpdate(string referenceId, object entity, params object[] args)
        {
            return true;
        }
    }
}
