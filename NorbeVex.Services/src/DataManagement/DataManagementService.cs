/*
 * Serves entity and field metadata per tenant and manages each tenant's extended fields and their
 * row data, mostly by delegating to an extended-schema data layer obtained from a factory. Entity
 * metadata is built from the configuration manager or the data layer, base and extended fields are
 * merged over it, and the result is cached per entity and tenant. Several read paths first map the
 * caller's tenant to the tenant whose configuration settings apply, while the "Own" variants use
 * the given tenant directly. Saving or deleting field metadata drops the related entity and view
 * metadata caches so later reads rebuild them. Copy operations clone a parent tenant's own
 * extended fields, and any pickup lists they use, into a child tenant through the normal save
 * path.
 */
using NorbeVex.Configuration;
using NorbeVex.DAL;
using NorbeVex.DAL.EntityExtnManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.EntityExtnManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Services.ViewManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.VirtualEntityManagement;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Activation;
using EntityFieldMetaData = NorbeVex.Model.DataManagement.EntityFieldMetaData;

namespace NorbeVex.Services.DataManagement
{
    /// <summary>
    /// Data Management Service
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class DataManagementService : ServiceContracts.DataManagement.IDataManagementService
    {
        /// <summary>
        /// Module application id passed to every tenant-hierarchy and module-setting lookup in this
        /// class, so parent resolution and the copy preconditions are all answered for the same
        /// module.
        /// </summary>
        private const string KernelModuleAppId = "047c28f6-aba3-e111-98c8-000000000000";
        /// <summary>
        /// Setting value that blocks both copy operations when the tenant's module setting equals
        /// it; the comparison is ordinal and case-sensitive.
        /// </summary>
        private const string LookUpParentSetting = "LookUpParentSetting";
        /// <summary>
        /// These three field type ids are read only by ValidateFieldType, which compares them as
        /// exact strings when an existing extended field's type is being changed.
        /// </summary>
        private const string UniqueFieldTypeId = "0886b5c3-ac29-495b-891f-a3518080f119";
        private const string TextAreaFieldTypeId = "18dd64f3-330a-40ce-8777-c8a0256f6df6";
        private const string AlphaNumericFieldTypeId = "0cb87b97-1064-4bd5-9446-19f63cb44913";

        #region IDataManagementService Members


        /// <summary>
        /// Checks whether there are extended fields for the given entity name and tenant id.
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="entityName"></param>
        /// <returns></returns>
        public bool CheckExtendedFieldsByTenantIdAndEntity(string tenantId, string entityName)
        {
            // Both arguments are required. The check is delegated to the data layer and only
            // DbException is translated, so other failures reach the caller unchanged.
            // CopyParentExtendedFields makes the same data-layer call to refuse a copy when the
            // child already has fields.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("entityName", entityName);
            try
            {
                return DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().CheckExtendedFieldsByTenantIdAndEntity(tenantId, entityName);
            }
            catch (DbException ex)
            {
                throw new ServiceContracts.DataManagement.DataManagementException("Exception while fetching extended field column details.", ex);
            }
        }

        /// <summary>
        /// Get extended fields with count by tenant id.
        /// </summary>
        /// <param name="tenantId"></param>
        public Dictionary<string, int> GetExtendedFieldsByTenantId(string tenantId)
        {
            // Returns the data layer's map from entity to extended-field count for this tenant
            // only, with no parent resolution. CopyAllParentExtendedFields reads it to find
            // entities whose count is zero or less.
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                return DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetExtendedFieldsByTenantId(tenantId);
            }
            catch (DbException ex)
            {
                throw new ServiceContracts.DataManagement.DataManagementException("Exception while fetching extended field column details.", ex);
            }
        }

        public EntityMetaData GetEntityMetaData(string entityIdentifier, string tenantIdentifier)
        {
            // tenantIdentifier is not guarded here. It is first mapped to the tenant whose
            // configuration settings apply for the module, and metadata is built and cached for
            // that resolved tenant, so children that resolve to the same parent share one cache
            // entry. GetOwnEntityMetaData skips this mapping.
            Guard.NullOrEmpty("entityIdentifier", entityIdentifier);
            try
            {
                var tenantAccessService = (ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService));
                string parentTenant = tenantAccessService.GetParentTenantForConfigurationSettings(tenantIdentifier, KernelModuleAppId);
                
                return GetEntityMetadataByEntityAndTenantId(entityIdentifier, parentTenant);
            }
            catch (DbException ex)
            {
                throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching entity metadata - EntityName:{0}, TenantId: {1}", entityIdentifier, tenantIdentifier), ex);
            }
        }

        public EntityMetaData GetOwnEntityMetaData(string entityIdentifier, string tenantIdentifier)
        {
            // Same assembly as GetEntityMetaData, but keyed by the given tenant directly. Field
            // saving and the uniqueness check rely on this, so edits are checked against the
            // tenant's own metadata rather than a parent's.
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.NullOrEmpty("entityIdentifier", entityIdentifier);

            try
            {
                return GetEntityMetadataByEntityAndTenantId(entityIdentifier, tenantIdentifier);
            }
            catch (DbException ex)
            {
                throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching entity metadata - EntityName:{0}, TenantId: {1}", entityIdentifier, tenantIdentifier), ex);
            }
        }

        public int CopyParentExtendedFields(string entityId, string tenantId)
        {
            // No argument guards run here. A null tenantId throws inside the try, at the latest at
            // ToUpper. The catch takes any Exception, so the precondition failures below,
            // including AlreadyAssignedException, reach the caller as the inner exception of a
            // DataManagementException.
            try
            {
                IModuleConfigurationSettingService moduleConfigSettingService = (IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService));
                // The preconditions run in this order: the module setting must not equal
                // LookUpParentSetting, the tenant must not be the product admin tenant, and under
                // the flat-table format the entity must not already have extended fields.
                if (moduleConfigSettingService.GetModuleConfigurationSettingValue(tenantId, KernelModuleAppId) == LookUpParentSetting)
                { 
                    throw new DataManagementException("Cannot copy extended fields if the extended field setting is PARENT_SETTING.");
                }
                // Tenant ids are compared case-insensitively by upper-casing both with the
                // invariant culture.
                if (tenantId.ToUpper(CultureInfo.InvariantCulture) == ProductAdminConstants.ProductAdminTenantId.ToUpper(CultureInfo.InvariantCulture))
                { 
                    throw new DataManagementException("No extended fields for product admin.");
                }
                ITenantAccessService tenantAccessService = (ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService));
                // The source tenant for the copy comes from GetParentTenantId. This is a different
                // lookup from the GetParentTenantForConfigurationSettings call used by the read
                // paths.
                string parentTenantId = tenantAccessService.GetParentTenantId(tenantId, KernelModuleAppId);
                // The already-assigned check applies only when CheckExtendedFieldsAppSettings
                // reports the flat-table format. Otherwise the copy proceeds, and
                // CopyExtendedFields skips any field the child already has by key or by name.
                if (CheckExtendedFieldsAppSettings() && DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().CheckExtendedFieldsByTenantIdAndEntity(tenantId, entityId))
                {
                    throw new AlreadyAssignedException("Cannot copy extended fields from parent as extended fields are already assigned.");
                }
                // The returned number counts the parent fields for which a save was attempted.
                return CopyExtendedFields(entityId, tenantId, parentTenantId);
            }
            catch (Exception ex)
            {
                throw new DataManagementException("Exception while copying extended fields from parent.", ex);
            }
        }
        public int CopyAllParentExtendedFields(string tenantId)
        {
            // Copies fields for every extensible entity licensed to the tenant and sums the
            // per-entity counts. The same first two preconditions as CopyParentExtendedFields
            // apply, and any exception is wrapped in DataManagementException.
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IModuleConfigurationSettingService moduleConfigSettingService = (IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService));
                if (moduleConfigSettingService.GetModuleConfigurationSettingValue(tenantId, KernelModuleAppId) == LookUpParentSetting)
                {
                    throw new DataManagementException("Cannot copy extended fields if the extended field setting is PARENT_SETTING.");
                }
                if (tenantId.ToUpper(CultureInfo.InvariantCulture) == ProductAdminConstants.ProductAdminTenantId.ToUpper(CultureInfo.InvariantCulture))
                { 
                    throw new DataManagementException("No extended fields for product admin.");
                }
                int copyCount = 0;
                // The entity list comes from the tenant's license features, filtered to extensible
                // entities. When it is null or empty, nothing is copied and 0 is returned.
                Dictionary<string, EntityMetaData> entityMetaDatas = GetAllEntityMetaData(tenantId);
                if (entityMetaDatas != null && entityMetaDatas.Count > 0)
                {
                    ITenantAccessService tenantAccessService = (ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService));
                    string parentTenantId = tenantAccessService.GetParentTenantId(tenantId, KernelModuleAppId);
                    // Under the flat-table format with a non-empty count map, only entities that
                    // appear in the map with a count of zero or less are copied, and the method
                    // returns there. Example: counts {Order:0, Customer:3} with licensed entities
                    // Order, Customer and Invoice copy only Order. Customer already has fields,
                    // and Invoice has no entry.
                    if (CheckExtendedFieldsAppSettings())
                    {
                        Dictionary<string, int> childExtendedFieldsCount = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetExtendedFieldsByTenantId(tenantId);
                        if (childExtendedFieldsCount.Count() > 0)
                        {
                            foreach (string item in entityMetaDatas.Keys)
                            {
                                if (childExtendedFieldsCount.ContainsKey(item) && childExtendedFieldsCount[item] <= 0)
                                {
                                    copyCount += CopyExtendedFields(item, tenantId, parentTenantId);
                                }
                            }
                            return copyCount;
                        }
                    }
                    // This loop is reached when the format is not flat-table or the count map is
                    // empty. Every licensed entity is then copied, and CopyExtendedFields itself
                    // skips fields the child already has.
                    foreach (string item in entityMetaDatas.Keys)
                    {
                        copyCount += CopyExtendedFields(item, tenantId, parentTenantId);
                    }
                }
                return copyCount;
            }
            catch (Exception ex)
            {
                throw new DataManagementException("Exception while copying extended fields from parent.", ex);
            }
        }

        public Dictionary<string, EntityMetaData> GetEntityMetaData(string[] entityIdentifiers,
            string tenantIdentifier)
        {
            // Resolves each identifier through the parent-aware single lookup. Results are keyed
            // by the metadata's own EntityIdentifier, and null results or blank identifiers are
            // skipped. If two inputs resolve to the same EntityIdentifier, Dictionary.Add throws
            // ArgumentException, which is not caught here.
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.Null("entityIdentifiers", entityIdentifiers);

            var dicEntityMetaData = new Dictionary<string, EntityMetaData>();

            foreach (string entityIdentifier in entityIdentifiers)
            {
                EntityMetaData entityMetaData = GetEntityMetaData(entityIdentifier, tenantIdentifier);

                if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.EntityIdentifier)) dicEntityMetaData.Add(entityMetaData.EntityIdentifier, entityMetaData);
            }
            return dicEntityMetaData;
        }

        public EntityMetaData GetEntityMetaDataForSchemaTable(string schemaTableName, string tenantIdentifier)
        {
            Guard.NullOrEmpty("schemaTableName", schemaTableName);
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            // The cache is probed with the schema table name as key under the settings tenant, and
            // a usable hit is returned as is. On a miss, the entity is found by table name first
            // in the configuration manager, then in the data layer for the caller's own tenant.
            // Only its EntityIdentifier is then used to rebuild full metadata through
            // GetEntityMetaData, so any caching from that rebuild is keyed by entity identifier.
            ITenantAccessService accessService = (ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService));
            string parentTenant = accessService.GetParentTenantForConfigurationSettings(tenantIdentifier, KernelModuleAppId);
            EntityMetaData entityMetaData = DataManagementCacheService.GetEntityMetaDataFromCache(schemaTableName, parentTenant);
            if (entityMetaData == null || string.IsNullOrEmpty(entityMetaData.EntityIdentifier))
            {
                CelloConfigurationManager config = new CelloConfigurationManager();
                entityMetaData = config.GetEntityMetadataBySchemaTableName(schemaTableName);
                if (entityMetaData == null)
                {
                    entityMetaData = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetEntityMetaDataForSchemaTable(schemaTableName, tenantIdentifier);
                }
                if (entityMetaData != null)
                {
                    entityMetaData = GetEntityMetaData(entityMetaData.EntityIdentifier, tenantIdentifier);
                }
            }
            return entityMetaData;
        }

        [Obsolete("This service will be removed from the next version")]
        public EntityMetaData GetEntityMetaData(string entityIdentifier)
        {
            // Uses the tenant of the current user identity and otherwise behaves like the
            // two-argument overload.
            Guard.NullOrEmpty("entityIdentifier", entityIdentifier);
            return GetEntityMetaData(entityIdentifier, UserIdentity.TenantID);
        }

        public Dictionary<string, EntityFieldMetaData> GetFieldsForSchemaTable(string schemaTableName,
            string tenantId)
        {
            Guard.NullOrEmpty("schemaTableName", schemaTableName);
            Guard.NullOrEmpty("tenantId", tenantId);

            // Returns null when no entity can be resolved for the table. Otherwise returns the
            // field map of the resolved metadata.
            EntityMetaData entityMetaData = GetEntityMetaDataForSchemaTable(schemaTableName, tenantId);
            if (entityMetaData == null)
            {
                return null;
            }
            return entityMetaData.FieldsMetaData;
        }

        public Dictionary<string, EntityFieldMetaData> GetFields(string entityName, string tenantId)
        {
            // No argument guards. A cached field dictionary is returned directly. Only on a cache
            // miss is the parent-aware metadata built and its field map returned, so the result is
            // null when the cache misses and no metadata is found.
            Dictionary<string, EntityFieldMetaData> fieldsMetaData = DataManagementCacheService.GetAllFieldsFromCache(entityName, tenantId);

            if (fieldsMetaData == null)
            {
            EntityMetaData entityMetaData = GetEntityMetaData(entityName, tenantId);
            if (entityMetaData != null)
            {
            fieldsMetaData = entityMetaData.FieldsMetaData;
                }
            }
            return fieldsMetaData;
        }

        /// <summary>
        /// Get extended fields from child and its parent.
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns></returns>
        public Dictionary<string, EntityFieldMetaData> GetExtendedFields(string entityName, string tenantId)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                // Fields are cached and loaded under the settings tenant, not the caller's, so
                // every child that resolves to the same parent shares one entry. Only a null cache
                // result triggers a reload. An empty cached dictionary is returned as is, unlike
                // in GetOwnExtendedFields.
                ITenantAccessService accessService = (ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService));
                string parentTenant = accessService.GetParentTenantForConfigurationSettings(tenantId, KernelModuleAppId);
                Dictionary<string, EntityFieldMetaData> cachedElements = DataManagementCacheService.GetAllExtendedFieldsFromCache(entityName, parentTenant);
                if (cachedElements == null)
                {
                    cachedElements = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetExtendedFields(entityName, parentTenant);
                    // Whatever the data layer returns, null included, is handed to the cache.
                    DataManagementCacheService.AddAllExtendedFieldsToCache(entityName, parentTenant, cachedElements);
                }
                return cachedElements;
            }
            catch (DbException ex)
            {
                throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching field metadata - EntityName:{0}, TenantId: {1}", entityName, tenantId), ex);
            }
        }

        /// <summary>
        /// Get extended fields of single tenant (doesn't consider parent tenants).
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns></returns>
        public Dictionary<string, EntityFieldMetaData> GetOwnExtendedFields(string entityId, string tenantId)
        {
            Guard.NullOrEmpty("entityName", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Uses the given tenant directly. A null or empty cache result forces a data-layer
                // read that is written back, so an entry cached as empty is reread on each call.
                // CopyExtendedFields calls this for both the parent and the child tenant.
                Dictionary<string, EntityFieldMetaData> cachedElements = DataManagementCacheService.GetAllExtendedFieldsFromCache(entityId, tenantId);
                if (cachedElements == null || cachedElements.Count <= 0)
                {
                    cachedElements = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetExtendedFields(entityId, tenantId);
                    DataManagementCacheService.AddAllExtendedFieldsToCache(entityId, tenantId, cachedElements);
                }
                return cachedElements;
            }
            catch (DbException ex)
            {
                throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching field metadata - EntityName:{0}, TenantId: {1}", entityId, tenantId), ex);
            }
        }
        
        /// <summary>
        /// The methods fetches the Base Fields for a given entity.
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        public Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName)
        {
            Guard.NullOrEmpty("entityName", entityName);
            // Reads only the configuration manager's definition of the entity, with no tenant or
            // data-layer step. Returns null when the entity or its field map is absent.
            // GetEntityMetadataByEntityAndTenantId takes base fields from the data layer instead.
            Dictionary<string, EntityFieldMetaData> fieldsMetadata = null;
            try
            {
                CelloConfigurationManager cm = new CelloConfigurationManager();
                EntityMetaData entityMetadata = cm.GetEntityMetadata(entityName);
                if (entityMetadata != null && entityMetadata.FieldsMetaData != null)
                {
                    fieldsMetadata = entityMetadata.FieldsMetaData;
                }

                return fieldsMetadata;
            }
            catch (DbException ex)
            {
                throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching field metadata - EntityName:{0}", entityName), ex);
            }
        }

        /// <summary>
        /// Fetch all entity meta data the current user has access to.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, EntityMetaData> GetAllEntityMetaData(string tenantId = null)
        {
            // A null tenantId falls back to the current user's tenant. The feature codes of the
            // tenant license select the entities, and the private overload returns only extensible
            // ones. Null is returned when there is no license, no feature details or no feature
            // codes, and DbException becomes LicenseException.
            ILicenseService licenseService = (ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService));
            try
            {
                TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId ?? UserIdentity.TenantID);

                if (tenantLicense != null && tenantLicense.LicenseFeatureDetails != null)
                {
                    string[] featureIds = tenantLicense.LicenseFeatureDetails.Select(f => f.Value.FeatureCode).ToArray();
                    if (featureIds != null && featureIds.Length != 0)
                    { 
                        return GetAllEntityMetaDataIsExtendable(featureIds, tenantId ?? UserIdentity.TenantID); 
                    }
                }

            }
            catch (DbException ex)
            {
                throw new LicenseException("Exception while getting TenantLicenseDetails", ex);
            }
            return null;
        }

        /// <summary>
        /// Gets all the available entity types.
        /// </summary>
        /// <returns>Returns the available entity type.</returns>
        public Dictionary<string, FieldDataType> GetAllEntityFieldType()
        {
            try
            {
                // Pass-through to the data layer; only DbException is translated.
                return DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetAllEntityFieldType();
            }
            catch (DbException ex)
            {
                throw new DataManagementException("Exception while fetching all entity fieldTypeId", ex);
            }
        }

        public EntityFieldMetaData GetEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("fieldIdentifier", fieldIdentifier);

            // Looks the field up in the parent-aware metadata and returns a clone rather than the
            // instance stored in the metadata's field map. Returns null when the entity, its field
            // map or the field entry is absent.
            EntityMetaData entityMetaData = GetEntityMetaData(entityName, tenantId);
            
            if (entityMetaData != null && entityMetaData.FieldsMetaData != null && entityMetaData.FieldsMetaData.ContainsKey(fieldIdentifier) && entityMetaData.FieldsMetaData[fieldIdentifier] != null)
            {
                return entityMetaData.FieldsMetaData[fieldIdentifier].Clone<EntityFieldMetaData>();
            }
            return null;
        }

        public EntityFieldMetaData GetOwnEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("fieldIdentifier", fieldIdentifier);

            // Same as GetEntityFieldMetaData but reads the tenant's own metadata.
            // SaveFieldMetaData uses it to confirm that a field exists for the tenant before
            // updating it.
            EntityMetaData entityMetaData = GetOwnEntityMetaData(entityName, tenantId);

            if (entityMetaData != null && entityMetaData.FieldsMetaData != null && entityMetaData.FieldsMetaData.ContainsKey(fieldIdentifier) && entityMetaData.FieldsMetaData[fieldIdentifier] != null)
            {
                return entityMetaData.FieldsMetaData[fieldIdentifier].Clone<EntityFieldMetaData>();
            }
            return null;
        }

        public Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(string entityName, string tenantId, string[] referenceIds)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            // referenceIds must be non-null and non-empty. The data layer does the lookup, and no
            // exception translation happens here.
            Guard.NullOrEmptyEnumerable("referenceIds", referenceIds);

            return DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetExtendedEntityRows(entityName, tenantId, referenceIds);
        }

        public ExtendedEntityRow GetExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("referenceId", referenceId);

            // Unlike most reads in this class, DbException from this call is not wrapped.
            return DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetExtendedEntityRow(entityName, tenantId, referenceId);
        }

        [Obsolete("This service will be removed from the next version")]
        public bool IsFieldIdentifierUnique(string fieldId)
        {
            Guard.NullOrEmpty("fieldId", fieldId);
            try
            {
                // An identifier already defined in the configuration manager is never unique.
                // Otherwise the data layer decides.
                CelloConfigurationManager cm = new CelloConfigurationManager();
                if (cm.FieldIdentifierExists(fieldId))
                {
                    return false;
                }
                return DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().IsFieldIdentifierUnique(fieldId);
            }
            catch (DbException ex)
            {
                throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching field metadata - FieldId:{0}", fieldId), ex);
            }
        }

        public bool CheckPickupListDependency(string pickupListId)
        {
            Guard.NullOrEmpty("pickupListId", pickupListId);
            try
            {
                return DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().CheckPickupListDependency(pickupListId);
            }
            catch (DbException ex)
            {
                throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Exception while checking pickuplist dependency - pickupListId:{0}", pickupListId), ex);
            }
        }

        public bool SaveExtendedEntityRow(string entityName, string tenantId, ExtendedEntityRow extendedEntityRow,
                                          string referenceId)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("referenceId", referenceId);
            Guard.Null("extendedEntityRow", extendedEntityRow);
            // Uses DALImplementationFactory.Resolve rather than GetDALImplementation, and leaves
            // data-layer exceptions unwrapped.
            return DALImplementationFactory.Resolve<IExtendedSchemaDAL>().SaveExtendedEntityRow(entityName, tenantId, extendedEntityRow,
                                                              referenceId);
        }

        public bool DeleteExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("referenceId", referenceId);
            // Same pattern as SaveExtendedEntityRow: guards first, then the resolved data layer,
            // with no exception translation.
            return DALImplementationFactory.Resolve<IExtendedSchemaDAL>().DeleteExtendedEntityRow(entityName, tenantId,
                                                                                                referenceId);
        }

		/// <summary>
		/// Saving entity meta data directly is not supported by this service.
		/// </summary>
		/// <param name="entityName">Entity name</param>
		/// <param name="entityMetaData">Entity meta data</param>
		/// <returns>Never returns.</returns>
        public bool SaveEntityMetaData(string entityName, EntityMetaData entityMetaData)
        {
            // Always throws NotSupportedException whatever the arguments. UpdateDisplayColumName
            // saves metadata through the data layer directly rather than through this method.
            throw new NotSupportedException();
        }

		/// <summary>
		/// Updates the Display Column Name internally given the Entity Name, Field Identifier and the TenantId.
		/// </summary>
		/// <param name="entityName">Entity Identifier</param>
		/// <param name="fieldIdentifier">Field Identifier</param>
		/// <param name="tenantId">Tenant Identifier</param>
		/// <returns>operation Status</returns>
		public bool UpdateDisplayColumName(string entityName, string fieldIdentifier, string tenantId)
		{
			Guard.NullOrEmpty("entityName", entityName);
			Guard.Null("entityMetaData", fieldIdentifier);
			Guard.Null("entityMetaData", tenantId);
			try
			{
				// Metadata is read parent-aware, but the field lookup and the cache removal use
				// the caller's tenantId. Only metadata with a non-empty TenantId is saved, and the
				// field must carry extension column details, whose ColumnName becomes the
				// DisplayColumnName. Each failed condition throws DataManagementException, and
				// DbException from the save is wrapped as well.
				EntityMetaData entityMetaData = GetEntityMetaData(entityName, tenantId);
				if (entityMetaData != null)
				{
					if (!string.IsNullOrEmpty(entityMetaData.TenantId))
					{
						
						IExtendedSchemaDAL dalImplementation = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>();
						EntityFieldMetaData entityFieldMetaData = dalImplementation.GetEntityFieldMetaData(entityName, tenantId, fieldIdentifier);
                        if (entityFieldMetaData != null && entityFieldMetaData.entityExtnColumnDetails != null)
                        {
                            entityMetaData.DisplayColumnName = entityFieldMetaData.entityExtnColumnDetails.ColumnName != null ? entityFieldMetaData.entityExtnColumnDetails.ColumnName : null;

                            // The cached entity metadata is dropped only after a successful save,
                            // so the next read rebuilds it with the new display column.
                            bool result = dalImplementation.SaveEntityMetaData(entityName, entityMetaData);

                            if (result)
                            {
                                DataManagementCacheService.RemoveEntityMetaDataFromCache(entityName, tenantId);
                            }
                            return result;
                        }
                        else
                        {
                            throw new DataManagementException("This entity does not have any extended fields.");
                        }
                    }
                    throw new DataManagementException("Cannot save entity other than virtual entity.");
                }
                throw new DataManagementException("There is no entity meta available for this entity.");
            }
            catch (DbException ex)
            {
                throw new DataManagementException("Exception while saving entity metadata.", ex);
            }
        }

        /// <summary>
        /// Action to save the entity meta data, if non existing.
        /// </summary>
        /// <param name="entityName">Entity name</param>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="entityFieldMetaData">Field meta data</param>
        /// <returns>Save field meta status.</returns>
        public bool SaveFieldMetaData(string entityName, string tenantId, EntityFieldMetaData entityFieldMetaData)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.Null("entityFieldMetaData", entityFieldMetaData);
            Guard.NullOrEmpty("entityFieldMetaData.Name", entityFieldMetaData.Name, true);
            bool result = false;
            try
            {
                // Uniqueness is checked against the tenant's own metadata before anything is
                // written. If that metadata cannot be found, the check returns false and the save
                // is refused as a duplicate name.
                if (!IsFieldUnique(entityName, tenantId, entityFieldMetaData))
                {
                    throw new FieldNameUniquenessException("Field name should be unique!");
                }

                // An empty identifier means a new field. The identifier is generated from the name
                // with spaces removed and written back onto the caller's object; for example, Name
                // "Shoe Size" becomes "Extn_ShoeSize". For inserts, the data layer receives
                // string.Empty as the current identifier.
                if (string.IsNullOrEmpty(entityFieldMetaData.EntityFieldIdentifier))
                {
                    string fieldIdentifierName = entityFieldMetaData.Name.Replace(" ", "");
                    entityFieldMetaData.EntityFieldIdentifier = "Extn_" + fieldIdentifierName;
                    result = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().SaveFieldMetaData(entityName, tenantId, string.Empty, entityFieldMetaData);
                }
                else
                {
                    // Updates must target an existing field of this tenant, and the new TypeID
                    // must pass ValidateFieldType against the stored type.
                    EntityFieldMetaData currentEntityFieldMetaData = GetOwnEntityFieldMetaData(entityName, tenantId, entityFieldMetaData.EntityFieldIdentifier);
                    if (currentEntityFieldMetaData == null || string.IsNullOrEmpty(currentEntityFieldMetaData.EntityFieldIdentifier))
                    {
                        throw new DataManagementException(string.Format(CultureInfo.InvariantCulture, "Extended Field with FieldIdentifier {0} is not found!", entityFieldMetaData.EntityFieldIdentifier));
                    }
                    if (!ValidateFieldType(currentEntityFieldMetaData, entityFieldMetaData.TypeID))
                    {
                        throw new InvalidFieldTypeException("Field Type is invalid.");
                    }
                    result = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().SaveFieldMetaData(entityName, tenantId, entityFieldMetaData.EntityFieldIdentifier, entityFieldMetaData);
                }
                // The view metadata cache is cleared whether or not the save succeeded. The entity
                // metadata cache is cleared only on success.
                ViewMetaDataCacheService.ClearViewMetaDataCache();
                if (result)
                {
                    DataManagementCacheService.RemoveEntityMetaDataFromCache(entityName, tenantId);
                }
                else
                {
                    // A false result under the flat-table format is explained by looking for free
                    // extension columns of the requested type. If none are left,
                    // MaximumLimitException is raised; otherwise false is returned with no reason
                    // given.
                    if(CheckExtendedFieldsAppSettings())
                    {
                        Dictionary<string, EntityExtnAvailableColumnDetails> availableColumns = DALImplementationFactory.GetDALImplementation<IEntityExtnDAL>().GetEntityExtnColumnDeatailsByDataType(entityName, tenantId, entityFieldMetaData.TypeID);
                        if (availableColumns == null || availableColumns.Count <= 0)
                        {
                            throw new MaximumLimitException("The maximum limit for columns of this data type is exceeded.");
                        }
                    }
                }
                return result;
            }
            catch (DataException ex)
            {
                // A System.Data.DataException from the save path is reported as a type conversion
                // failure. DbException is a separate type and is wrapped as
                // DataManagementException below.
                throw new InvalidDataTypeConversionException("Invalid data type conversion.", ex);
            }
            catch (DbException ex)
            {
                throw new DataManagementException("Exception while saving entity field metadata.", ex);
            }
        }

        public bool DeleteFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("fieldIdentifier", fieldIdentifier);
            try
            {
                // Deletion is refused in two cases before any data changes. The first is when the
                // field is used in a data view, raised as DataException, which the DbException
                // catch below does not wrap. The second is when its extension column is the
                // entity's display column.
                IExtendedSchemaDAL extendedSchemaDAL = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>();
                //check if field is used in any view
                if (extendedSchemaDAL.CheckFieldIdentifierDependency(fieldIdentifier, tenantId, entityName))
                {
                    throw new DataException("Cannot delete extended fields if it is included in any data view.");
                }

                // Fields and metadata are read parent-aware. If the field is not among the
                // extended fields, the display-column check is skipped and the data-layer delete
                // still runs.
                Dictionary<string, EntityFieldMetaData> fieldsMetadata = GetExtendedFields(entityName, tenantId);

                if (fieldsMetadata != null && fieldsMetadata.Count > 0 && fieldsMetadata.ContainsKey(fieldIdentifier))
                {
                    EntityFieldMetaData entityFieldMetaData = fieldsMetadata[fieldIdentifier];
                    EntityMetaData entityMetaData = GetEntityMetaData(entityName, tenantId);
                    if (entityMetaData != null && entityFieldMetaData != null && entityFieldMetaData.entityExtnColumnDetails != null
                        && !string.IsNullOrEmpty(entityFieldMetaData.entityExtnColumnDetails.ColumnName)
                        && !string.IsNullOrEmpty(entityMetaData.DisplayColumnName)
                        && entityMetaData.DisplayColumnName == entityFieldMetaData.entityExtnColumnDetails.ColumnName)
                    {
                        throw new FieldMetaException("Cannot delete extended field if it is display column name.");
                    }
                }

                // On success, three caches are dropped: the entity metadata, the single cached
                // extended field and the tenant's data view metadata. All three use the caller's
                // tenantId.
                bool result = extendedSchemaDAL.DeleteFieldMetaData(entityName, tenantId, fieldIdentifier);
                if (result)
                {
                    DataManagementCacheService.RemoveEntityMetaDataFromCache(entityName, tenantId);
                    DataManagementCacheService.RemoveExtendedFieldFromCache(entityName, tenantId, fieldIdentifier);
                    /* View meta data should be removed from cache */
                    ViewMetaDataCacheService.RemoveDataViewMetaFromCache(tenantId);
                }
                return result;
            }
            catch (DbException ex)
            {
                throw new DataManagementException("Exception while deleting entity field metadata", ex);
            }
        }

        public Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds)
        {
            // Merges the entities for the features from two sources: the configuration manager and
            // the data layer for the current user's tenant. Concat puts configuration entries
            // first, so GroupBy with First keeps the configuration value when keys clash. Example:
            // config {A:c1} and data layer {A:d1, B:d2} give {A:c1, B:d2}. Null is returned when
            // the configuration manager maps the features to no entities, whatever the data layer
            // holds.
            Guard.Null("featureIds", featureIds);

            //Entities from virtual tables gateway
            CelloConfigurationManager configManager = new CelloConfigurationManager();

            string[] entities = configManager.GetEntitiesByFeatures(featureIds);

            if (entities != null && entities.Length != 0)
            {
                Dictionary<string, EntityMetaData> configManagerEntityMetaData = configManager.GetEntityMetadata(entities);

                //Entities from virtual tables datalayer
                Dictionary<string, EntityMetaData> dicEntityMetaData = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetAllEntityMetaData(featureIds, UserIdentity.TenantID);

                //Concatenate both data
                if (configManagerEntityMetaData == null)
                {
                    return dicEntityMetaData;
                }

                if (dicEntityMetaData != null)
                {
                    configManagerEntityMetaData = configManagerEntityMetaData.Concat(dicEntityMetaData).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
                }

                return configManagerEntityMetaData;
            }

            return null;
        }

        public Dictionary<string, EntityMetaData> GetAllEntityMetaDataByTenantId(string[] featureIds, string tenantId)
        {
            // Same merge as the overload above, except that the data-layer part is read for the
            // given tenant instead of the current user's.
            Guard.Null("featureIds", featureIds);
            Guard.NullOrEmpty("tenantId", tenantId);

            //Entities from virtual tables gateway
            CelloConfigurationManager configManager = new CelloConfigurationManager();

            string[] entities = configManager.GetEntitiesByFeatures(featureIds);

            if (entities != null && entities.Length != 0)
            {
                Dictionary<string, EntityMetaData> configManagerEntityMetaData = configManager.GetEntityMetadata(entities);

                //Entities from virtual tables datalayer
                Dictionary<string, EntityMetaData> dicEntityMetaData = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetAllEntityMetaData(featureIds, tenantId);

                //Concatenate both data
                if (configManagerEntityMetaData == null)
                {
                    return dicEntityMetaData;
                }

                if (dicEntityMetaData != null)
                {
                configManagerEntityMetaData = configManagerEntityMetaData.Concat(dicEntityMetaData).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
                }

                return configManagerEntityMetaData;
            }

            return null;
        }

        public Dictionary<string, EntityMetaData> GetAllEntityMetaDataIsExtendable(string[] featureIds)
        {
            // Public wrapper that binds the current user's tenant.
            return GetAllEntityMetaDataIsExtendable(featureIds, UserIdentity.TenantID);
        }

        private Dictionary<string, EntityMetaData> GetAllEntityMetaDataIsExtendable(string[] featureIds, string tenantId)
        {
            // Configuration entries are filtered to IsExtensible before the merge, and the data
            // layer is asked only for extendable entities. Configuration values win on duplicate
            // keys, as in the other merges. GetAllEntityMetaData(tenantId) and the public wrapper
            // both end here.
            Guard.Null("featureIds", featureIds);

            //Entities from virtual tables gateway
            CelloConfigurationManager configManager = new CelloConfigurationManager();

            string[] entities = configManager.GetEntitiesByFeatures(featureIds);

            if (entities != null && entities.Length != 0)
            {
                Dictionary<string, EntityMetaData> configManagerEntityMetaData = configManager.GetEntityMetadata(entities).Where(e => e.Value.IsExtensible == true)
                                                                                                                           .ToDictionary(k => k.Key, v => v.Value);

                //Entities from virtual tables datalayer
                Dictionary<string, EntityMetaData> dicEntityMetaData = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>().GetAllEntityMetaDataIsExtendable(featureIds, tenantId);

                //Concatenate both data
                if (configManagerEntityMetaData == null)
                {
                    return dicEntityMetaData;
                }

                if (dicEntityMetaData != null)
                {
                    configManagerEntityMetaData = configManagerEntityMetaData.Concat(dicEntityMetaData).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
                }

                return configManagerEntityMetaData;
            }

            return null;
        }

        public List<string> SearchExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            // Entity and tenant identifiers are required, and at least one of SearchValue or
            // SearchCondition must be given, so an empty SearchValue with a non-null
            // SearchCondition passes. The work is done by IExtendedFieldsSearchService obtained
            // from the data-access factory, and DbException becomes
            // InvalidSearchConditionException.
            Guard.Null("extendedFieldsSearchCondition", extendedFieldsSearchCondition);
            Guard.NullOrEmpty("extendedFieldsSearchCondition.EntityIdentifier", extendedFieldsSearchCondition.EntityIdentifier, true);
            Guard.NullOrEmpty("extendedFieldsSearchCondition.TenantIdentifier", extendedFieldsSearchCondition.TenantIdentifier, true);
            if (string.IsNullOrEmpty(extendedFieldsSearchCondition.SearchValue) && extendedFieldsSearchCondition.SearchCondition == null)
                throw new InvalidSearchConditionException("Search Condition should not be null or empty.");

            try
            {
                return DALImplementationFactory.GetDALImplementation<IExtendedFieldsSearchService>().SearchExtendedFieldsReferenceIds(extendedFieldsSearchCondition);
            }
            catch(DbException ex)
            {
                throw new InvalidSearchConditionException("Exception while searching extended fields value", ex);
            }
        }

        public string QueryForExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            // Same validation as SearchExtendedFieldsReferenceIds; returns the string the search
            // service builds for the condition.
            Guard.Null("extendedFieldsSearchCondition", extendedFieldsSearchCondition);
            Guard.NullOrEmpty("extendedFieldsSearchCondition.EntityIdentifier", extendedFieldsSearchCondition.EntityIdentifier, true);
            Guard.NullOrEmpty("extendedFieldsSearchCondition.TenantIdentifier", extendedFieldsSearchCondition.TenantIdentifier, true);
            if (string.IsNullOrEmpty(extendedFieldsSearchCondition.SearchValue) && extendedFieldsSearchCondition.SearchCondition == null)
                throw new InvalidSearchConditionException("Search Condition should not be null or empty.");

            try
            {
                return DALImplementationFactory.GetDALImplementation<IExtendedFieldsSearchService>().QueryForExtendedFieldsReferenceIds(extendedFieldsSearchCondition);
            }
            catch (DbException ex)
            {
                throw new InvalidSearchConditionException("Exception while searching extended fields value", ex);
            }
        }

        public Dictionary<string, ExtendedEntityRow> SearchExtendedFields(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            // Same validation again; returns matching rows keyed in a dictionary rather than a
            // list of reference ids.
            Guard.Null("extendedFieldsSearchCondition", extendedFieldsSearchCondition);
            Guard.NullOrEmpty("extendedFieldsSearchCondition.EntityIdentifier", extendedFieldsSearchCondition.EntityIdentifier, true);
            Guard.NullOrEmpty("extendedFieldsSearchCondition.TenantIdentifier", extendedFieldsSearchCondition.TenantIdentifier, true);
            if (string.IsNullOrEmpty(extendedFieldsSearchCondition.SearchValue) && extendedFieldsSearchCondition.SearchCondition == null)
                throw new InvalidSearchConditionException("Search Condition should not be null or empty.");

            try
            {
                return DALImplementationFactory.GetDALImplementation<IExtendedFieldsSearchService>().SearchExtendedFields(extendedFieldsSearchCondition);
            }
            catch (DbException ex)
            {
                throw new InvalidSearchConditionException("Exception while searching extended fields value.", ex);
            }
        }

        /// <summary>
        /// Gets the Entity Key Value Pair.
        /// </summary>
        /// <param name="entityIdentifier"></param>
        /// <param name="tenantIdentifier"></param>
        /// <returns>Returns the entity record as a key value pair.</returns>
        public Dictionary<string, string> GetEntityKeyValuePair(string entityIdentifier, string tenantIdentifier)
        {
            Guard.NullOrEmpty("entityIdentifier", entityIdentifier);
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            try
            {
                // Delegates to the virtual entity service with a null third argument; only
                // DbException is translated.
                return ServiceLocator.Resolve<IVirtualEntityService>().SearchEntityData(entityIdentifier, tenantIdentifier, null);
            }
            catch (DbException ex)
            {
                throw new DataManagementException("Exception while get entity key value pair", ex);
            }
        }

        /// <summary>
        /// Determines whether the supplied extended field name unique for the given entity.
        /// </summary>
        /// <param name="entityId">entity id</param>
        /// <param name="tenantId">tenant id</param>
        /// <param name="entityFieldMetaData">extended field information</param>
        /// <returns>true if unique; otherwise false.</returns>
        private bool IsFieldUnique(string entityId, string tenantId, EntityFieldMetaData entityFieldMetaData)
        {
            // Returns false when the tenant's own metadata or its field map is absent, which
            // SaveFieldMetaData treats as a name clash. For a new field (no identifier), any
            // existing field with the same name, ignoring case, fails the check; for an update,
            // only other identifiers count. Example: with field Extn_Color named "Color", a new
            // field "color" is rejected, while updating Extn_Color and keeping "Color" passes.
            EntityMetaData entityMetaData = GetOwnEntityMetaData(entityId, tenantId);
            if (entityMetaData != null && entityMetaData.FieldsMetaData != null)
            {
                if (string.IsNullOrEmpty(entityFieldMetaData.EntityFieldIdentifier))
                {
                    return !entityMetaData.FieldsMetaData.Any(f => f.Value.Name.Equals(entityFieldMetaData.Name, StringComparison.OrdinalIgnoreCase));
                }
                return entityMetaData.FieldsMetaData.Where(f => !f.Value.EntityFieldIdentifier.Equals(entityFieldMetaData.EntityFieldIdentifier, StringComparison.OrdinalIgnoreCase) && f.Value.Name.Equals(entityFieldMetaData.Name, StringComparison.OrdinalIgnoreCase)).Count() <= 0;
            }
            return false;
        }

        /// <summary>
        /// Copy all parent extended fields.
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="tenantId"></param>
        /// <param name="parentTenantId"></param>
        /// <returns></returns>
        private int CopyExtendedFields(string entityId, string tenantId, string parentTenantId)
        {
            //Copy only parent extended field.
            Dictionary<string, EntityFieldMetaData> fieldsMetadata = GetOwnExtendedFields(entityId, parentTenantId);
            // Parent and child fields are both read with GetOwnExtendedFields, without parent
            // redirection. The child list is read once, before the loop, so fields saved during
            // this call are not added to it.
            int copyCount = 0;
            IPickupListService pickupListService = (IPickupListService)ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            //Copy only extended fields of specified tenant id.
            Dictionary<string, EntityFieldMetaData> existingFieldsMetadata = GetOwnExtendedFields(entityId, tenantId);
            if (fieldsMetadata != null && fieldsMetadata.Count > 0)
            {
                foreach (KeyValuePair<string, EntityFieldMetaData> field in fieldsMetadata)
                {
                    // A parent field is copied when the child list is null, or when the child has
                    // neither the same key nor a field with the same name ignoring case. Example:
                    // parent {Extn_Size "Size", Extn_Tag "Tag"} and child {Extn_Tag2 "tag"} copy
                    // only Size.
                    if (existingFieldsMetadata == null ||
                        (!existingFieldsMetadata.ContainsKey(field.Key) &&
                         !existingFieldsMetadata.Any(f => f.Value.Name.Equals(field.Value.Name, StringComparison.OrdinalIgnoreCase))))
                    {
                        // The clone gets an empty identifier, so SaveFieldMetaData treats it as
                        // new and generates "Extn_" plus the name. Its tenant is set to the child.
                        EntityFieldMetaData copiedField = field.Value.Clone<EntityFieldMetaData>();
                        copiedField.EntityFieldIdentifier = string.Empty;
                        copiedField.TenantId = tenantId;
                        // A referenced pickup list is copied into the child tenant, then looked up
                        // there by name to get its new id. If either lookup returns null, the
                        // clone keeps the parent's pickup list id.
                        if (!string.IsNullOrEmpty(copiedField.PickupListId))
                        {
                            PickupList pk = pickupListService.GetPickupListDetails(copiedField.PickupListId);
                            if (pk != null)
                            {
                                pickupListService.CopyPickupList(copiedField.PickupListId, tenantId);
                                PickupList pkNew = pickupListService.GetPickupListDetailsByName(pk.Name, tenantId);
                                if (pkNew != null)
                                {
                                    copiedField.PickupListId = pkNew.Id;
                                }
                            }
                        }
                        // copyCount grows by one for each field passed to SaveFieldMetaData,
                        // whatever that call returns. An exception from it stops the loop and
                        // propagates to the caller.
                        SaveFieldMetaData(entityId, tenantId, copiedField);
                        copyCount++;
                    }

                }
            }
            return copyCount;
        }
        /// <summary>
        /// Check if EntityExtenderGateway need to be added
        /// </summary>
        /// <returns>Status</returns>
        private static bool CheckExtendedFieldsAppSettings()
        {
            // True only when the ExtnTableFormat app setting is exactly "FlatTable" (ordinal,
            // case-sensitive); a missing, empty or different value gives false. It gates the
            // already-assigned check, the zero-count filter in CopyAllParentExtendedFields and the
            // column-limit check in SaveFieldMetaData.
            bool result = true;
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ExtnTableFormat"]))
            {
                if (ConfigurationManager.AppSettings["ExtnTableFormat"] == "FlatTable")
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Gets Entity meta data from cache or service implementation.
        /// </summary>
        /// <param name="entityIdentifier"></param>
        /// <param name="tenantIdentifier"></param>
        /// <returns></returns>
        private static EntityMetaData GetEntityMetadataByEntityAndTenantId(string entityIdentifier, string tenantIdentifier)
        {
            // A cache entry is used only if it has an identifier and a field map. On a miss,
            // metadata comes from the configuration manager or, failing that, the data layer.
            // Data-layer base fields and then extended fields are merged over it in that order, so
            // an extended field with the same key replaces a base field, and the result is cached.
            EntityMetaData entityMetaData = DataManagementCacheService.GetEntityMetaDataFromCache(entityIdentifier, tenantIdentifier);
            if (entityMetaData == null || string.IsNullOrEmpty(entityMetaData.EntityIdentifier) || entityMetaData.FieldsMetaData == null)
            {
                CelloConfigurationManager config = new CelloConfigurationManager();
                entityMetaData = config.GetEntityMetadata(entityIdentifier);

                IExtendedSchemaDAL dataManagementDAL = DALImplementationFactory.GetDALImplementation<IExtendedSchemaDAL>();
                if (entityMetaData == null)
                {
                    entityMetaData = dataManagementDAL.GetEntityMetaData(entityIdentifier, tenantIdentifier);
                }
                if (entityMetaData != null)
                {
                    Dictionary<string, EntityFieldMetaData> baseFieldsMetadata = dataManagementDAL.GetBaseFields(entityIdentifier);
                    if (baseFieldsMetadata != null && baseFieldsMetadata.Count > 0)
                    {
                        MergeEntityFields(entityMetaData.FieldsMetaData, baseFieldsMetadata);
                    }
                    Dictionary<string, EntityFieldMetaData> extendedFieldsMetadata = dataManagementDAL.GetExtendedFields(entityIdentifier, tenantIdentifier);
                    if (extendedFieldsMetadata != null && extendedFieldsMetadata.Count > 0)
                    {
                        MergeEntityFields(entityMetaData.FieldsMetaData, extendedFieldsMetadata);
                    }
                    DataManagementCacheService.AddEntityMetaDataToCache(entityIdentifier, tenantIdentifier, entityMetaData);
                }
            }
            else
            {
                // On a cache hit, the tenant's extended fields are fetched through the
                // IDataManagementService resolved from the service locator, not through this
                // instance, and merged over the cached field map.
                Dictionary<string, EntityFieldMetaData> extendedFieldMetaData = ServiceLocator.Resolve<IDataManagementService>().GetOwnExtendedFields(entityIdentifier, tenantIdentifier);
                if (extendedFieldMetaData != null && extendedFieldMetaData.Count > 0)
                {
                    MergeEntityFields(entityMetaData.FieldsMetaData, extendedFieldMetaData);
                }
            }
            return entityMetaData;
        }

        /// <summary>
        /// Validate extended field type.
        /// </summary>
        /// <param name="currentEntityFieldMetaData">Current entity field meta data.</param>
        /// <param name="fieldDataTypeId">Action entity field type.</param>
        /// <returns></returns>
        private static bool ValidateFieldType(EntityFieldMetaData currentEntityFieldMetaData, string fieldDataTypeId)
        {
            // Decides whether an existing field's type may change to fieldDataTypeId. A change is
            // allowed when there is no current field, when the type is the same, when the target
            // is UniqueFieldTypeId from any type, or when it goes from AlphaNumericFieldTypeId to
            // TextAreaFieldTypeId. Example: alphanumeric to text area passes, but text area to
            // alphanumeric fails.
            if (currentEntityFieldMetaData == null)
            {
                return true;
            }
            if (currentEntityFieldMetaData.TypeID == fieldDataTypeId)
            {
                return true;
            }
            if (fieldDataTypeId == UniqueFieldTypeId)
            {
                return true;
            }
            if (fieldDataTypeId == TextAreaFieldTypeId)
            {
                if (currentEntityFieldMetaData.TypeID == AlphaNumericFieldTypeId)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Adds or replaces entries by key in the target dictionary, so later merges win. Example:
        /// target {A:a1} merged with {A:a2, B:b} becomes {A:a2, B:b}. The target must not be null,
        /// or ContainsKey throws.
        /// </summary>
        private static void MergeEntityFields(Dictionary<string, EntityFieldMetaData> fieldsMetadata, Dictionary<string, EntityFieldMetaData> fields)
        {
            foreach (var field in fields)
            {
                if (fieldsMetadata.ContainsKey(field.Key))
                {
                    fieldsMetadata[field.Key] = field.Value;
                }
                else
                {
                    fieldsMetadata.Add(field.Key, field.Value);
                }
            }
        }

        public bool BulkInsertExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.Null("extendedEntityRows", extendedEntityRows);
            // An empty dictionary is rejected before the data layer is reached. Data-layer
            // exceptions are passed through untranslated.
            if (extendedEntityRows.Count <= 0)
            {
                throw new DataManagementException("No ExtendedEntityRows to Insert");
            }
            return DALImplementationFactory.Resolve<IExtendedSchemaDAL>().BulkInsertExtendedEntityRow(entityName, tenantId, extendedEntityRows);
        }

        public bool BulkUpdateExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.Null("extendedEntityRows", extendedEntityRows);
            // Same checks and pass-through as BulkInsertExtendedEntityRow, for updates.
            if (extendedEntityRows.Count <= 0)
            {
                throw new DataManagementException("No ExtendedEntityRows to Update");
            }
            return DALImplementationFactory.Resolve<IExtendedSchemaDAL>().BulkUpdateExtendedEntityRow(entityName, tenantId, extendedEntityRows);
        }

        #endregion
    }
}
