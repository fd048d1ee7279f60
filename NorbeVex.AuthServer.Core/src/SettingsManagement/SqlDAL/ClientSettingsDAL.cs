/*
 * Reads the active settings stored for one tenant and returns them as a ClientSettings collection
 * of attribute-to-value entries. It returns null when the tenant id is empty or when no active
 * rows exist for it. Each call opens its own context from the named connection string and disposes
 * it before returning.
 */
using NorbeVex.AuthServer.Core.Models.Clients.Settings;
using NorbeVex.AuthServer.Core.SettingsManagement.DAL;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Linq;

namespace NorbeVex.AuthServer.Core.SettingsManagement.SqlDAL
{
    public class ClientSettingsDAL : IClientSettingsDAL
    {
        private const string _clientEntities = "ClientSettingsEntities";

        /// <summary>
        /// Builds a new context for each call. Lazy loading and proxy creation are turned off, so
        /// the fetched rows are plain objects whose navigation properties are not loaded after the
        /// context is disposed.
        /// </summary>
        private ClientSettingsEntities CurrentContext()
        {
            ClientSettingsEntities clientSettingsEntities = new ClientSettingsEntities(Library.DataAccessLayer.DbMetaData.GetConnectionString(_clientEntities).ConnectionString);
            clientSettingsEntities.Configuration.LazyLoadingEnabled = false;
            clientSettingsEntities.Configuration.ProxyCreationEnabled = false;
            return clientSettingsEntities;
        }

        //Get Client Settings
        public ClientSettings Get(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
                return null;

            List<TenantSetting> tenantSettings;
            ClientSettings clientSettings;
            using (ClientSettingsEntities clientSettingsEntities = CurrentContext())
            {
                //fetch the settings
                Guid gTenantId = Guid.Parse(tenantId);
                // Only rows whose Status is true are read. Guid.Parse above throws FormatException
                // for a tenant id that is not a GUID, rather than returning null.
                tenantSettings = clientSettingsEntities.TenantSettings.Where(t => t.TenantSetting_TenantID == gTenantId
                                                                                    && t.TenantSetting_Status).ToList();

                if (tenantSettings == null || tenantSettings.Count < 1)
                    return null;

                //Convert from Database client settings object to ClientSettings
                clientSettings = new ClientSettings();
                foreach (var item in tenantSettings)
                {
                    clientSettings.Add(item.TenantSetting_AttributeID, item.TenantSetting_AttributeValue);
                }
                return clientSettings;
            }
        }
    }
}
