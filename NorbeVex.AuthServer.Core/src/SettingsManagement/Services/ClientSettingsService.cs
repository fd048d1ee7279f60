/*
 * Reads a tenant's client settings from IClientSettingsDAL, either directly by tenant id or by
 * first looking up a client's tenant. The by-client overload finds the client's TenantId through
 * IClientDetailsDAL and then calls the by-tenant overload, so both reads go through the same
 * StoreApiInvoker path.
 */
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Helpers.ExceptionHelpers;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Enumerations;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.AuthServer.Core.SettingsManagement.DAL;
using System;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Services
{
    public class ClientSettingsService : IClientSettingsService
    {
        private IClientSettingsDAL _dal;

        public ClientSettingsService(IClientSettingsDAL clientSettingDAL)
        {
            _dal = clientSettingDAL;
        }

        /// <summary>
        /// Gets the settings by tenant identifier.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        public SettingsManagement.Models.ClientSettings Get(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            // The invoker calls the DAL Get with the tenant id and passes store errors to
            // DataStoreExceptionsHandler, tagging the call as a Read.
            StoreApiInvoker<string, SettingsManagement.Models.ClientSettings> clientSettingInvoker = new StoreApiInvoker<string, SettingsManagement.Models.ClientSettings>()
            {
                DalInput = tenantId,
                ExceptionHandler = SettingExceptionHandler.DataStoreExceptionsHandler
            };
            var clientSetting = clientSettingInvoker.Invoke(_dal.Get, null, EntityAction.Read);

            return clientSetting;
        }

        /// <summary>
        /// Gets the settings by client identifier.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <returns></returns>
        public SettingsManagement.Models.ClientSettings Get(Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                return null;
            }

            // Get tenant id
            var clientDetail = ServiceLocator.Resolve<IClientDetailsDAL>().GetAsync(clientId.ToString()).Result;

            // The client lookup above blocks on the task's Result, so a failed lookup surfaces as
            // an AggregateException; a missing client or one with no tenant gives null.
            if (clientDetail == null || clientDetail.TenantId == Guid.Empty)
            {
                return null;
            }

            return Get(clientDetail.TenantId.ToString());
            
        }
    }
}
