using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;

using NorbeVex.ServiceContracts;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library.DataAccessLayer;


namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Each method resolves its DAL or service implementation through a factory on every call.
    /// Swapping the implementation therefore needs no change in this class.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TenantAccessService : ITenantAccessService
    {
        /// <summary>
        /// Gets the tenant scope.
        /// </summary>
        /// <param name="tenantScopeId">The tenant scope identifier.</param>
        /// <returns></returns>
        public TenantScope GetTenantScope(string tenantScopeId)
        {
            Guard.NullOrEmpty("tenantScopeId", tenantScopeId);
            ITenantScopeDAL dal = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
            return dal.GetTenantScope(tenantScopeId);
        }

        /// <summary>
        /// Gets the tenant scopes.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, TenantScope> GetAllTenantScope()
        {
            ITenantScopeDAL dal = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
            return dal.GetAllTenantScope();
        }

        /// <summary>
        /// Gets the entity tenant scope of the entity for the tenant.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public EntityTenantScope GetEntityTenantScopeByEntity(string entityId, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);
            IEntityTenantScopeDAL dal = (IEntityTenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(IEntityTenantScopeDAL));
            return dal.GetEntityTenantScopeByEntity(entityId, tenantId);
        }

        public Dictionary<string, EntityTenantScope> GetAllEntityTenantScope(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            IEntityTenantScopeDAL dal = (IEntityTenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(IEntityTenantScopeDAL));
            return dal.GetAllEntityTenantScope(tenantId);
        }

        /// <summary>
        /// Gets the entity based tenant scopes.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, EntityBasedTenantScope> GetAllEntityBasedTenantScope()
        {
            ITenantScopeDAL dal = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
            return dal.GetAllEntityBasedTenantScope();
        }

        /// <summary>
        /// Gets the default entity tenant scope.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        public EntityTenantScope GetDefaultEntityTenantScope(string entityId)
        {
            // No guard is applied to entityId here, so null or empty values reach the DAL
            // unchanged.
            IEntityTenantScopeDAL dal = (IEntityTenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(IEntityTenantScopeDAL));
            return dal.GetDefaultEntityTenantScope(entityId);
        }

        /// <summary>
        /// Updates the entity tenant scopes of the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityTenantScopeList">The entity tenant scope list.</param>
        public void UpdateEntityTenantScope(string tenantId, Dictionary<string, EntityTenantScope> entityTenantScopeList)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            // A null dictionary is rejected, but an empty dictionary is passed through to the DAL.
            Guard.Null("entityTenantScopeList", entityTenantScopeList);
            IEntityTenantScopeDAL dal = (IEntityTenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(IEntityTenantScopeDAL));
            dal.UpdateEntityTenantScope(tenantId, entityTenantScopeList);
        }

        /// <summary>
        /// Checks the tenant permission for entity.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="accessTenantId">The access tenant id.</param>
        /// <returns></returns>
        public bool CheckTenantAccess(string entityId, string accessTenantId, FetchType fetchType, string operationalTenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("accessTenantId", accessTenantId);
            ITenantScopeDAL dal = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
            return dal.CheckTenantAccess(entityId, accessTenantId, fetchType, operationalTenantId);
        }

        /// <summary>
        /// This overload checks several tenants against one entity in a single DAL call. Unlike the
        /// entity-array overload, duplicate handling is left to the DAL.
        /// </summary>
        public Dictionary<string, bool> CheckTenantAccess(string entityId, string[] accessTenantIds, FetchType fetchType, string operationalTenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            // An empty tenant array is rejected here rather than returning an empty result.
            Guard.NullOrEmptyEnumerable("accessTenantId", accessTenantIds);
            ITenantScopeDAL dal = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
            return dal.CheckTenantAccess(entityId, accessTenantIds, fetchType, operationalTenantId);
        }

        /// <summary>
        /// Entity ids are checked one at a time, and a repeated id is checked only once. Its first
        /// result is the one kept. A null element would make ContainsKey throw, so callers must not
        /// pass nulls in the array.
        /// </summary>
        public Dictionary<string, bool> CheckTenantAccess(string[] entityIds, string accessTenantId, FetchType fetchType, string operationalTenantId)
        {
            // An empty entity array is rejected up front, so the result dictionary always covers
            // at least one entity id.
            Guard.NullOrEmptyEnumerable("entityIds", entityIds);
            Guard.NullOrEmpty("accessTenantId", accessTenantId);
            ITenantScopeDAL dal = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
            Dictionary<string, bool> results = new Dictionary<string, bool>();
            foreach (string entityId in entityIds)
            {
                // Without this check, Add would throw ArgumentException on a duplicate id. For
                // example, ["A","B","A"] gives two entries and makes two DAL calls.
                if (!results.ContainsKey(entityId))
                {
                    results.Add(entityId, dal.CheckTenantAccess(entityId, accessTenantId, fetchType, operationalTenantId));
                }
            }
            return results;
        }

        /// <summary>
        /// Gets the tenant hierarchy accessible for the entity.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, TenantDetails> GetTenantHierarchy(string entityId, FetchType fetchType, string operationalTenantId)
        {
            // Only entityId is guarded. The operational tenant id is handed to the DAL as given.
            Guard.NullOrEmpty("entityId", entityId);
            ITenantScopeDAL dal = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
            return dal.GetTenantHierarchy(entityId, fetchType, operationalTenantId);
        }

        /// <summary>
        /// Gets the accessed tenants.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns></returns>
        public List<string> GetAccessedTenants(string entityId, FetchType fetchType, string operationalTenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            // The result stays null, not an empty list, when the hierarchy is null or empty.
            // Callers must handle a null result.
            List<string> accessedTenants = null;

            Dictionary<string, TenantDetails> accessTenants = GetTenantHierarchy(entityId, fetchType, operationalTenantId);

            if (accessTenants != null && accessTenants.Count > 0)
            {
                // The hierarchy dictionary is keyed by tenant id, so the keys alone form the list
                // of reachable tenants.
                accessedTenants = accessTenants.Keys.ToList();
            }

            return accessedTenants;
        }

        /// <summary>
        /// Gets the accessed tenants.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <returns></returns>
        public List<string> GetAccessedTenants(string entityId, FetchType fetchType)
        {
            // This overload uses the tenant of the current user identity as the operational
            // tenant.
            return GetAccessedTenants(entityId, fetchType, UserIdentity.TenantID);
        }

        /// <summary>
        /// Gets the parent tenant id for configuration settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="configurationId">The configuration id.</param>
        /// <returns></returns>
        public string GetParentTenantForConfigurationSettings(string tenantId, string configurationId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("configurationId", configurationId);
            // Both services are resolved before the early return below, even though the relation
            // service is only used when the setting is inherited.
            IModuleConfigurationSettingService moduleConfigurationSettingService = (IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService));
            ITenantRelationService relationService = (ITenantRelationService)ServiceLocator.GetServiceImplementation(typeof(ITenantRelationService));
            //Get the TenantModuleSettings
            string tenantLevel = moduleConfigurationSettingService.GetModuleConfigurationSettingValue(tenantId, configurationId);

            //If no settings or own settings found
            if (string.IsNullOrEmpty(tenantLevel) || tenantLevel.Equals("OwnSetting"))
            {
                return tenantId;
            }

            //Get the tenants holding their own settings
            string[] childTenants = moduleConfigurationSettingService.GetTenantByModuleConfigurationSettingValue(configurationId, "OwnSetting");
            Dictionary<string, TenantDetails> parentTenants = relationService.GetAllParentTenants(tenantId);
            // When either the ancestor list or the list of tenants holding their own setting is
            // null or empty, no ancestor can supply the setting, so the search falls back to the
            // caller's own tenant.
            if (parentTenants != null && parentTenants.Count > 0 && childTenants != null && childTenants.Count() > 0)
            {
                // Traverse to till common node found on the parent's side
                foreach (TenantDetails parentTenant in parentTenants.Values)
                {
                    // The first ancestor found in the dictionary's value order that holds its own
                    // setting wins. Which ancestor that is depends on the order in which
                    // GetAllParentTenants fills the dictionary. Matching is by TenantCode against
                    // the ids from the setting lookup, so both must use the same identifier form.
                    if (childTenants.Contains(parentTenant.TenantCode))
                    {
                        return parentTenant.TenantCode;
                    }
                }
            }

            // If not found then default to the same tenant
            return tenantId;
        }

        /// <summary>
        /// Gets the parent tenant for configuration settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="configurationId">The configuration id.</param>
        /// <returns></returns>
        public string GetParentTenantId(string tenantId, string configurationId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("configurationId", configurationId);
            IModuleConfigurationSettingService moduleConfigurationSettingService = (IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService));
            ITenantRelationService relationService = (ITenantRelationService)ServiceLocator.GetServiceImplementation(typeof(ITenantRelationService));

            //Get the tenants holding their own settings
            string[] childTenants = moduleConfigurationSettingService.GetTenantByModuleConfigurationSettingValue(configurationId, "OwnSetting");
            Dictionary<string, TenantDetails> parentTenants = relationService.GetAllParentTenants(tenantId);
            if (parentTenants != null && parentTenants.Count > 0 && childTenants != null && childTenants.Count() > 0)
            {
                // Traverse to till common node found on the parent's side
                foreach (TenantDetails parentTenant in parentTenants.Values)
                {
                    // The same first-match rule applies here. The first ancestor in dictionary
                    // value order whose TenantCode appears in the own-setting list is returned.
                    if (childTenants.Contains(parentTenant.TenantCode))
                    {
                        return parentTenant.TenantCode;
                    }
                }
            }

            // If not found then default to the same tenant
            return tenantId;
        }
    }
}
