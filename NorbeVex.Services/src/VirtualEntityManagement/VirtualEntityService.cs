/*
 * Implements the virtual entity service: it creates and deletes tenant-specific virtual entities,
 * handles their data records, and copies a parent tenant's virtual entities and extended fields
 * down to a child tenant. Creating an entity first rewrites the incoming metadata into a
 * tenant-suffixed identifier with fixed table and key names. That identifier is then the base for
 * four privilege ids (add, edit, view, delete), which are all granted to the tenant admin role.
 * The data methods check these same prefixed ids through the access control service before they
 * call the DAL. Schema changes run inside a ReadCommitted TransactionScope that also clears the
 * tenant's cached license. Database errors are rethrown wrapped in VirtualEntityException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Activation;
using System.Transactions;
using NorbeVex.DAL;
using NorbeVex.DAL.VirtualEntityManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.VirtualEntityManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.VirtualEntityManagement;
using NorbeVex.Services.LicenseManagement;

namespace NorbeVex.Services.VirtualEntityManagement
{
    /// <summary>
    /// Virtual Entity Service Implementation
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class VirtualEntityService : IVirtualEntityService
    {
        /// <summary>
        /// Role that FillRolePrivilegeList grants all four generated entity privileges to.
        /// </summary>
        private const string TENANT_ADMIN_ROLEID = "GR$Tenant_Admin";

        /// <summary>
        /// Setting id passed to both the module configuration lookup and the parent tenant lookup
        /// in CopyVirtualEntity.
        /// </summary>
        private const string EXTENDED_FIELDS_SETTINGS_SETTINGID = "047c28f6-aba3-e111-98c8-000000000000";

        #region Private Methods

        /// <summary>
        /// FillEntityMetaData uses this one name for both the schema table connection and the
        /// extension table connection.
        /// </summary>
        private static string GetCelloConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Changes the caller's metadata in place and is not idempotent: every call appends another
        /// "$" suffix to EntityIdentifier. CreateVirtualEntity therefore calls it exactly once,
        /// after the license check and before anything that reads the identifier.
        /// </summary>
        private static void FillEntityMetaData(EntityMetaData metadata)
        {
            string tenantId = metadata.TenantId;

            //  Get tenant code of the tenant.
            Tenant tenant = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId, tenantId);

            // The bare identifier is saved as EntityName before it is overwritten, so privilege
            // names can use the readable name while privilege ids use the suffixed one.
            metadata.EntityName = metadata.EntityIdentifier;
            // Uses the tenant code here, not the tenant id. For example, identifier "Invoice" with
            // tenant code "T01" becomes "Invoice$T01".
            metadata.EntityIdentifier = metadata.EntityIdentifier + "$" + tenant.TenantDetails.TenantCodeString;
            // Every virtual entity shares the same base and extension tables and primary key
            // column. Rows are told apart by the tenant id column set below.
            metadata.SchemaTableName = "dbo.VirtualEntity";
            metadata.ExtendedSchemaTableName = "dbo.VirtualEntityExtn";
            metadata.PrimaryKeyName = "VirtualEntity_Id";
            metadata.EntitySchemaTableConnectionStringName = GetCelloConnectionStringName();
            metadata.ExtnSchemaTableConnectionName = GetCelloConnectionStringName();
            // Each entity is marked as extensible per tenant, so extended fields belong to the
            // owning tenant.
            metadata.IsExtensible = true;
            metadata.IsTenantBasedExtension = true;
            metadata.TenantIdColumnName = "VirtualEntity_TenantId";
        }

        /// <summary>
        /// Builds the four CRUD privileges. Each Id is a prefix plus the suffixed EntityIdentifier,
        /// for example AddPrefix + "Invoice$T01". Each Name is the same prefix plus the bare
        /// EntityName. FillEntityMetaData must already have run, or Id and Name come out the same.
        /// </summary>
        private static List<Privilege> FillPrivilegeList(EntityMetaData metadata)
        {
            Privilege addPrivilege = new Privilege
            {
                Id = EntityPrivilegePrefix.AddPrefix + metadata.EntityIdentifier,
                Name = EntityPrivilegePrefix.AddPrefix + metadata.EntityName,
                Description = "Can able to add " + EntityPrivilegePrefix.AddPrefix + metadata.EntityName+" records.",
                TenantId = metadata.TenantId
            };

            Privilege editPrivilege = new Privilege
            {
                Id = EntityPrivilegePrefix.EditPrefix + metadata.EntityIdentifier,
                Name = EntityPrivilegePrefix.EditPrefix + metadata.EntityName,
                Description = "Can able to edit " + EntityPrivilegePrefix.EditPrefix + metadata.EntityName + " records.",
                TenantId = metadata.TenantId
            };

            Privilege viewPrivilege = new Privilege
            {
                Id = EntityPrivilegePrefix.ViewPrefix + metadata.EntityIdentifier,
                Name = EntityPrivilegePrefix.ViewPrefix + metadata.EntityName,
                Description = "Can able to view " + EntityPrivilegePrefix.ViewPrefix + metadata.EntityName + " records.",
                TenantId = metadata.TenantId
            };

            Privilege deletePrivilege = new Privilege
            {
                Id = EntityPrivilegePrefix.DeletePrefix + metadata.EntityIdentifier,
                Name = EntityPrivilegePrefix.DeletePrefix + metadata.EntityName,
                Description = "Can able to delete " + EntityPrivilegePrefix.DeletePrefix + metadata.EntityName + " records.",
                TenantId = metadata.TenantId
            };

            // The list order is add, edit, view, delete. CreateVirtualEntity hands this same list
            // to the privilege service and to two DAL save calls.
            return new List<Privilege> { addPrivilege, editPrivilege, viewPrivilege, deletePrivilege };
        }

        /// <summary>
        /// Produces one RolePrivilege per id made in FillPrivilegeList, all for the tenant admin
        /// role. The ids must match so that AddPrivilegesToRole points at privileges that were just
        /// added.
        /// </summary>
        private static List<RolePrivilege> FillRolePrivilegeList(EntityMetaData metadata)
        {
            RolePrivilege addedRolePrivilege = new RolePrivilege
            {
                PrivilegeId = EntityPrivilegePrefix.AddPrefix + metadata.EntityIdentifier,
                RoleId = TENANT_ADMIN_ROLEID,
                TenantId = metadata.TenantId
            };

            RolePrivilege editRolePrivilege = new RolePrivilege
            {
                PrivilegeId = EntityPrivilegePrefix.EditPrefix + metadata.EntityIdentifier,
                RoleId = TENANT_ADMIN_ROLEID,
                TenantId = metadata.TenantId
            };

            RolePrivilege viewRolePrivilege = new RolePrivilege
            {
                PrivilegeId = EntityPrivilegePrefix.ViewPrefix + metadata.EntityIdentifier,
                RoleId = TENANT_ADMIN_ROLEID,
                TenantId = metadata.TenantId
            };

            RolePrivilege deleteRolePrivilege = new RolePrivilege
            {
                PrivilegeId = EntityPrivilegePrefix.DeletePrefix + metadata.EntityIdentifier,
                RoleId = TENANT_ADMIN_ROLEID,
                TenantId = metadata.TenantId
            };

            return new List<RolePrivilege> { addedRolePrivilege, editRolePrivilege, viewRolePrivilege, deleteRolePrivilege };
        }

        #endregion

        #region IVirtualEntityService Members

        /// <summary>
        /// Create a new virtual entity.
        /// </summary>
        /// <param name="metadata">EntityMetaData</param>
        /// <param name="featureId">Feature Id</param>
        public void CreateVirtualEntity(EntityMetaData metadata, string featureId)
        {
            // Only metadata and featureId are checked for null or empty here. The tenant and
            // identifier checks pass an extra flag to Guard.
            Guard.Null("metadata", metadata);
            Guard.NullOrEmpty("featureId", featureId);
            Guard.NullOrEmpty("metadata.TenantId", metadata.TenantId, true);
            Guard.NullOrEmpty("metadata.EntityIdentifier", metadata.EntityIdentifier, true);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));

                //  Check licence status
                TenantLicense tenantLicense = ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).GetTenantLicense(metadata.TenantId);
                // The tenant's license must list featureId as a key. A missing license, a null or
                // empty feature map, or a map without that key all give the same exception.
                if (tenantLicense == null
                   || tenantLicense.LicenseFeatureDetails == null
                   || tenantLicense.LicenseFeatureDetails.Count <= 0
                   || !tenantLicense.LicenseFeatureDetails.ContainsKey(featureId))
                {
                    throw new VirtualEntityException("The tenant can't access the feature.");
                }

                // From this point the caller's metadata carries the suffixed identifier, even if a
                // later check throws.
                FillEntityMetaData(metadata);

                List<Privilege> privilegeList = FillPrivilegeList(metadata);
                List<RolePrivilege> roleList = FillRolePrivilegeList(metadata);
                // The existence check has to come after FillEntityMetaData because it looks up the
                // suffixed identifier, for example "Invoice$T01", not "Invoice".
                if (virtualEntityDAL.CheckVirtualEntityExist(metadata.EntityIdentifier, metadata.TenantId))
                {
                    throw new VirtualEntityException("Virtual entity already exist.");
                }
                // The caller needs the general Add_VirtualEntity privilege. The license and
                // duplicate checks above run before this one.
                if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege("Add_VirtualEntity"))
                {
                    throw new VirtualEntityException("Permission to Add Entity is denied.");
                }
                // All saves below share one ambient transaction. Complete is called last, so an
                // exception from any earlier step leaves the scope uncommitted when it is
                // disposed.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    // Order matters here. The entity and its feature link are saved first. Then
                    // privileges are created through the privilege service before the DAL links
                    // them to the entity, the tenant admin role and the feature.
                    virtualEntityDAL.SaveMetaDataAndColumnDetails(metadata.EntityIdentifier);
                    virtualEntityDAL.SaveVirtualEntity(metadata, featureId);
                    virtualEntityDAL.SaveVirtualEntityFeaturePrivilege(metadata, featureId);
                    IPrivilegeService privilegeService = (IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService));
                    privilegeService.AddPrivileges(privilegeList);
                    virtualEntityDAL.SaveVirtualEntityPrivilege(privilegeList, metadata.EntityIdentifier);
                    privilegeService.AddPrivilegesToRole(metadata.TenantId, roleList);
                    virtualEntityDAL.SaveFeaturePrivilege(privilegeList, featureId);

                    // The cached license is dropped so the next license read for this tenant is
                    // loaded again instead of served from the cache.
                    LicenseCacheService.RemoveTenantLicenseFromCache(metadata.TenantId);
                    scope.Complete();
                }
            }
            catch (DbException exp)
            {
                // Only DbException is wrapped. VirtualEntityException from the checks above, and
                // other exception types, pass out unchanged.
                throw new VirtualEntityException("Exception while creating virtual entity.", exp);
            }
        }

        /// <summary>
        /// Delete the virtual entity.
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="tenantId">Tenant Id</param>
        public void DeleteVirtualEntity(string entityId, string tenantId)
        {
            // entityId must be the full suffixed identifier. The privilege ids deleted below are
            // built from it exactly as FillPrivilegeList built them.
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));

                if (!virtualEntityDAL.CheckVirtualEntityExist(entityId, tenantId))
                {
                    throw new VirtualEntityException("Virtual entity doesn't exist.");
                }
                // Deletion is refused while the entity is still used by another object. The
                // message names data views as the dependency.
                if (virtualEntityDAL.CheckVirtualEntityDependency(entityId, tenantId))
                {
                    throw new VirtualEntityException("Cannot delete virtual entity if it is included in any data view.");
                }
                if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege("Delete_VirtualEntity"))
                {
                    throw new VirtualEntityException("Permission to Delete Entity is denied.");
                }
                // Removes everything CreateVirtualEntity saved, plus the entity's fields and data,
                // in one ReadCommitted transaction. The entity row itself is removed only after
                // its privilege and feature links.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    virtualEntityDAL.DeleteVirtualEntityColumnDetails(entityId);
                    virtualEntityDAL.DeleteVirtualEntityColumnMetaData(entityId);
                    virtualEntityDAL.DeleteFeaturePrivilege(entityId, tenantId);
                    virtualEntityDAL.DeleteVirtualEntityPrivilege(entityId, tenantId);
                    // Rebuilds the four ids Add/Edit/View/Delete prefix + entityId, the same ids
                    // FillPrivilegeList made at creation.
                    virtualEntityDAL.DeletePrivilege(tenantId, new string[] { EntityPrivilegePrefix.AddPrefix + entityId, EntityPrivilegePrefix.EditPrefix + entityId, EntityPrivilegePrefix.ViewPrefix + entityId, EntityPrivilegePrefix.DeletePrefix + entityId });
                    virtualEntityDAL.DeleteEntityFeaturePrivilege(entityId, tenantId);
                    virtualEntityDAL.RemoveVirtualEntity(entityId, tenantId);
                    virtualEntityDAL.DeleteVirtualEntityFields(entityId, tenantId);
                    virtualEntityDAL.DeleteVirtualEntityDataValues(entityId, tenantId);
                    virtualEntityDAL.DeleteVirtualEntityData(entityId, tenantId);

                    // Clears the cached license inside the scope, in the same way as the create
                    // path.
                    LicenseCacheService.RemoveTenantLicenseFromCache(tenantId);
                    scope.Complete();
                }
            }
            catch (DbException exp)
            {
                throw new VirtualEntityException("Exception while deleting virtual entity.", exp);
            }
        }

        /// <summary>
        /// Save or update the virtual entity data.
        /// </summary>
        /// <param name="entity">Virtual Entity</param>
        public void SaveVirtualEntityData(VirtualEntity entity)
        {
            // Create or update is decided by entity.Identifier, not by any existence check before
            // the branch.
            Guard.Null("entity", entity);
            Guard.NullOrEmpty("entity.TenantId", entity.TenantId, true);
            Guard.NullOrEmpty("entity.EntityIdentifier", entity.EntityIdentifier, true);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));

                IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
                // An empty Identifier means a new record. The caller then needs the Add privilege
                // for this entity's own prefixed id.
                if (string.IsNullOrEmpty(entity.Identifier))
                {
                    if (!accessControlService.CheckPrivilege(EntityPrivilegePrefix.AddPrefix + entity.EntityIdentifier))
                    {
                        throw new VirtualEntityException("Permission to Add Entity data is denied.");
                    }
                    DataCreateRequest createRequest = new DataCreateRequest(entity, entity.TenantId);
                    // The create request carries the entity together with its TenantId as the
                    // operating tenant.
                    virtualEntityDAL.Create(createRequest);
                }
                else
                {
                    // For updates, the record must resolve to a primary key before the Edit
                    // privilege is checked. A missing record is reported as a missing entity even
                    // to callers without the Edit privilege.
                    if (string.IsNullOrEmpty(virtualEntityDAL.GetVirtualEntityDataPrimaryKey(entity)))
                    {
                        throw new VirtualEntityException("Virtual entity doesn't exist.");
                    }
                    if (!accessControlService.CheckPrivilege(EntityPrivilegePrefix.EditPrefix + entity.EntityIdentifier))
                    {
                        throw new VirtualEntityException("Permission to Edit Entity data is denied.");
                    }
                    // The update is keyed by the caller's Identifier, not by the primary key
                    // looked up above.
                    DataUpdateRequest updateRequest = new DataUpdateRequest(entity.Identifier, entity, entity.TenantId);
                    virtualEntityDAL.Update(updateRequest);
                }
            }
            catch (DbException e)
            {
                throw new VirtualEntityException("Exception while saving virtual entity data.", e);
            }
        }

        /// <summary>
        /// Delete the virtual entity data.
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="referenceId">Reference Id</param>
        /// <param name="tenantId">Tenant Id</param>
        public void DeleteVirtualEntityData(string entityId, string referenceId, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("referenceId", referenceId);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));
                // This object exists only to look up the record. It holds the entity identifier,
                // the tenant and the caller's reference id.
                VirtualEntity virtualEntity = new VirtualEntity(entityId);
                virtualEntity.TenantId = tenantId;
                virtualEntity.Identifier = referenceId;
                // referenceId is reused to hold the looked-up primary key, and only its emptiness
                // is tested. The delete request below still uses virtualEntity.Identifier, which
                // is the caller's original reference id.
                referenceId = virtualEntityDAL.GetVirtualEntityDataPrimaryKey(virtualEntity);
                if (string.IsNullOrEmpty(referenceId))
                {
                    throw new VirtualEntityException("Virtual entity doesn't exist.");
                }
                // The Delete privilege is checked after the existence test, so a missing record
                // throws first.
                if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege(EntityPrivilegePrefix.DeletePrefix + entityId))
                {
                    throw new VirtualEntityException("Permission to Delete Entity data is denied.");
                }
                DataDeleteRequest deleteRequest = new DataDeleteRequest(virtualEntity.Identifier, virtualEntity, virtualEntity.TenantId);
                // The record is soft-deleted through the DAL, not removed with the physical
                // deletes DeleteVirtualEntity uses.
                virtualEntityDAL.SoftDelete(deleteRequest);
            }
            catch (DbException e)
            {
                throw new VirtualEntityException("Exception while deleting virtual entity data.", e);
            }
        }

        /// <summary>
        /// Get virtual entity data.
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="referenceId">Reference Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns></returns>
        public VirtualEntity GetVirtualEntityData(string entityId, string referenceId, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("referenceId", referenceId);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));
                // The View privilege is checked before any database access.
                if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege(EntityPrivilegePrefix.ViewPrefix + entityId))
                {
                    throw new VirtualEntityException("Permission to View Entity data is denied.");
                }
                VirtualEntityDataFetchRequest request = new VirtualEntityDataFetchRequest(entityId, referenceId, tenantId);
                VirtualEntity entity = virtualEntityDAL.Fetch(request);
                // A record that is not found returns null rather than throwing.
                if (entity == null)
                {
                    return null;
                }
                // The result is rebuilt with only the entity identifier, tenant, identifier and
                // extended row. Any other data on the fetched object is not carried over.
                VirtualEntity virtualEntity = new VirtualEntity(entity.EntityIdentifier) { TenantId = entity.TenantId, Identifier = entity.Identifier };
                // When present, the extended row is the fetched object itself, assigned by
                // reference, so the result and the DAL's returned entity share it.
                if (entity.ExtendedRow != null)
                {
                    virtualEntity.ExtendedRow = new ExtendedEntityRow();
                    virtualEntity.ExtendedRow = entity.ExtendedRow;
                }
                return virtualEntity;
            }
            catch (DbException e)
            {
                throw new VirtualEntityException("Exception while fetching virtual entity data.", e);
            }
        }

        /// <summary>
        /// Search the virtual entity data.
        /// </summary>
        /// <param name="condition">Virtual Entity Search Condition</param>
        /// <returns></returns>
        public VirtualEntitySearchResult SearchVirtualEntityData(VirtualEntitySearchCondition condition)
        {
            // EntityId and TenantId on the condition must be present. The condition object itself
            // is dereferenced without a null guard.
            Guard.NullOrEmpty("condition.EntityId", condition.EntityId, true);
            Guard.NullOrEmpty("condition.TenantId", condition.TenantId, true);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));
                // Searching needs the same View privilege as a single fetch.
                if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege(EntityPrivilegePrefix.ViewPrefix + condition.EntityId))
                {
                    throw new VirtualEntityException("Permission to View Entity data is denied.");
                }
                DataSearchRequest request = new DataSearchRequest(condition);
                request.EntityIdentifier = condition.EntityId;
                request.OperationalTenantId = condition.TenantId;
                // When an extended-fields filter is given, the condition's Condition is replaced
                // by the query the data management service builds for matching reference ids. This
                // happens after the request was built from the condition.
                if (condition.ExtendedFieldsSearchCondition != null)
                {
                    IDataManagementService dataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
                    condition.Condition = dataManagementService.QueryForExtendedFieldsReferenceIds(condition.ExtendedFieldsSearchCondition);
                }
                Dictionary<string, VirtualEntity> result = virtualEntityDAL.Search(request);
                VirtualEntitySearchResult searchResult = new VirtualEntitySearchResult();
                // TotalCount is the number of entries the DAL returned, for example 25 rows gives
                // 25. Items is always set to the raw result, so it can be null or empty when
                // TotalCount is 0.
                if (result != null && result.Count > 0)
                {
                    searchResult.Items = result;
                    searchResult.TotalCount = result.Count;
                }
                else
                {
                    searchResult.Items = result;
                    searchResult.TotalCount = 0;
                }
                return searchResult;
            }
            catch (DbException e)
            {
                throw new VirtualEntityException("Exception while searching virtual entity data.", e);
            }
        }


        /// <summary>
        /// GET entity data - Call this method when you know the entityId and tenantId
        /// </summary>
        /// <param name="primaryKey"></param>
        /// <param name="entityId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public string GetEntityData(string primaryKey, string entityId, string tenantId)
        {
            // Unlike the data methods above, no privilege check is made here.
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("primaryKey", primaryKey);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));

                EntityMetaData entityMetaData = ((IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService))).GetEntityMetaData(entityId, tenantId);

                // Unknown entities return null instead of throwing.
                if (entityMetaData == null)
                    return null;

                // A non-empty TenantId on the metadata marks a tenant-owned virtual entity, which
                // is read from the virtual entity tables. Otherwise the entity-specific read path
                // is used. Both return the data as a string.
                if (!string.IsNullOrEmpty(entityMetaData.TenantId))  //virtual entity meta data
                {
                    return virtualEntityDAL.GetVirtualEntityData(tenantId, entityMetaData, primaryKey);
                }
                else
                {
                    return virtualEntityDAL.GetEntityData(tenantId, entityMetaData, primaryKey);
                }
            }
            catch (VirtualEntityException e)
            {
                // Only VirtualEntityException and DataManagementException are wrapped. DbException
                // and others pass out as they are.
                throw new VirtualEntityException("Exception while fetching virtual entity data.", e);
            }
            catch (DataManagementException e)
            {
                throw new VirtualEntityException("Exception while fetching entity meta data.", e);
            }
        }


        /// <summary>
        /// Search Extended Entity
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="tenantId"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public Dictionary<string, string> SearchEntityData(string entityId, string tenantId, string[] ids)
        {
            // ids is passed to the DAL without a check.
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));

                EntityMetaData entityMetaData = ((IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService))).GetEntityMetaData(entityId, tenantId);

                if (entityMetaData == null)
                    return null;

                // Uses the same split as GetEntityData: tenant-owned metadata goes to the virtual
                // search, and anything else to the plain entity search.
                if (!string.IsNullOrEmpty(entityMetaData.TenantId))  //virtual entity meta data
                {
                    return virtualEntityDAL.SearchVirtualEntityData(tenantId, entityMetaData, ids);
                }
                else
                {
                    return virtualEntityDAL.SearchEntityData(tenantId, entityMetaData, ids);
                }
            }
            catch (VirtualEntityException e)
            {
                // Wrapping matches GetEntityData: only the two service exception types are
                // rewrapped.
                throw new VirtualEntityException("Exception while searching virtual entity data.", e);
            }
            catch (DataManagementException e)
            {
                throw new VirtualEntityException("Exception while fetching entity meta data.", e);
            }
        }

        /// <summary>
        /// Copy Virtual Entity
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public int CopyVirtualEntity(string tenantId)
        {
            // Copies the parent tenant's virtual entities, and optionally their extended fields,
            // to tenantId, and returns how many fields were copied.
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                // Copying is refused when the tenant's extended-fields setting is
                // "LookUpParentSetting", or when tenantId matches the product admin tenant
                // ignoring case under the invariant culture.
                if (((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).GetModuleConfigurationSettingValue(tenantId, EXTENDED_FIELDS_SETTINGS_SETTINGID) == "LookUpParentSetting")
                    throw new DataManagementException("Cannot copy extended fields if the extended field setting is PARENT_SETTING.");
                else if (tenantId.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == ProductAdminConstants.ProductAdminTenantId.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                    throw new DataManagementException("No extended fields for product admin.");

                int copiedItems = 0;
                IDataManagementService dataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
                IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
                // The parent is resolved through the extended-fields setting id, not as a plain
                // tenant hierarchy lookup.
                string parentTenantId = ((ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService))).GetParentTenantId(tenantId, EXTENDED_FIELDS_SETTINGS_SETTINGID);

                ILicenseService licenseService = (ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService));
                TenantLicense parentTenantLicense = licenseService.GetTenantLicense(parentTenantId);

                // Both parent and child need a license with at least one feature. Otherwise the
                // method stops before looking at any entity.
                if (parentTenantLicense == null || parentTenantLicense.LicenseFeatureDetails == null || parentTenantLicense.LicenseFeatureDetails.Count <= 0)
                {
                    throw new VirtualEntityException("The tenant can't access to feature.");
                }

                TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId);

                if (tenantLicense == null || tenantLicense.LicenseFeatureDetails == null || tenantLicense.LicenseFeatureDetails.Count <= 0)
                {
                    throw new VirtualEntityException("The tenant can't access to feature.");
                }

                int index = 0;
                // Builds the features both tenants hold, filled from slot 0 in the order of the
                // child's keys. For example, child {F1,F2,F3} and parent {F2,F3,F4} give F2 and F3
                // with index 2.
                string[] features = new string[parentTenantLicense.LicenseFeatureDetails.Count];
                foreach (string featureId in tenantLicense.LicenseFeatureDetails.Keys)
                {
                    if (parentTenantLicense.LicenseFeatureDetails.ContainsKey(featureId))
                    {
                        features[index] = featureId;
                        index++;
                    }
                }

                // With no shared feature (index 0), nothing is copied and the method throws below.
                if (index > 0)
                {
                    // Entity metadata is read for the parent tenant and the shared features, so
                    // only entities under features the child also holds are looked at.
                    Dictionary<string, EntityMetaData> virtualEntities = dataManagementService.GetAllEntityMetaDataByTenantId(features, parentTenantId);

                    IVirtualEntityDAL virtualEntityDAL = (IVirtualEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IVirtualEntityDAL));

                    if (virtualEntities != null && virtualEntities.Count > 0)
                    {
                        // The Add_VirtualEntity privilege is checked once, and only when there is
                        // at least one entity to copy.
                        if (!accessControlService.CheckPrivilege("Add_VirtualEntity"))
                        {
                            throw new VirtualEntityException("Permission to Add Entity is denied.");
                        }

                        foreach (KeyValuePair<string, EntityMetaData> item in virtualEntities)
                        {
                            bool flag = true;
                            // Only tenant-owned (virtual) metadata is copied. Entries with an
                            // empty TenantId are skipped.
                            if (!string.IsNullOrEmpty(virtualEntities[item.Key].TenantId))  // virtual Entity
                            {
                                IExtendedSchemaDAL extendedSchemaDAL = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));
                                // The child's identifier is the parent key's bare name plus "$" +
                                // tenantId, for example "Invoice$P01" becomes "Invoice$C01" for
                                // tenant id "C01".
                                EntityMetaData tenantMetaData = dataManagementService.GetEntityMetaData(CreateEntityForGivenTenant(item.Key, tenantId), tenantId);

                                if (tenantMetaData == null && !virtualEntityDAL.CheckVirtualEntityExist(CreateEntityForGivenTenant(item.Key, tenantId), tenantId))
                                {
                                    // When the child has neither metadata nor a DAL record, a new
                                    // entity is created through the resolved service with the bare
                                    // name. This runs the full CreateVirtualEntity path, including
                                    // its license and privilege checks, with the entity's first
                                    // feature.
                                    EntityMetaData tenantVirtualMetaData = new EntityMetaData();
                                    tenantVirtualMetaData.EntityIdentifier = GetEntityName(item.Key);
                                    tenantVirtualMetaData.TenantId = tenantId;
                                    tenantVirtualMetaData.DisplayColumnName = virtualEntities[item.Key].DisplayColumnName;
                                    tenantVirtualMetaData.TenantIdColumnName = virtualEntities[item.Key].TenantIdColumnName;
                                    ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).CreateVirtualEntity(tenantVirtualMetaData, item.Value.EntityFeatures.ElementAt(0));
                                }
                                else if (tenantMetaData != null && tenantMetaData.Status)
                                {
                                    // An existing, active child entity takes the parent's display
                                    // and tenant-id column names. flag then becomes the result of
                                    // the save.
                                    tenantMetaData.DisplayColumnName = virtualEntities[item.Key].DisplayColumnName;
                                    tenantMetaData.TenantIdColumnName = virtualEntities[item.Key].TenantIdColumnName;
                                    flag = extendedSchemaDAL.SaveEntityMetaData(tenantMetaData.EntityIdentifier, tenantMetaData);
                                }
                                else
                                {
                                    // An inactive child entity, or one the DAL knows but that has
                                    // no metadata, is left alone and gets no field copy.
                                    flag = false;
                                }

                                // Extended fields are copied only after a successful create or
                                // update, and only when the app setting selects the flat table
                                // format.
                                if (flag && CheckExtendedFieldsAppSettings())
                                {
                                    Dictionary<string, int> maxRows = extendedSchemaDAL.GetExtendedFieldsByTenantId(parentTenantId);
                                    // The parent's per-entity extended field counts decide this.
                                    // An entity key missing from the map, or with count 0, gets no
                                    // copy.
                                    if (maxRows.Count > 0 && maxRows.ContainsKey(item.Key) && maxRows[item.Key] > 0)
                                    {
                                        copiedItems += CopyVirtualEntityExtendedFields(item.Key, tenantId, parentTenantId);
                                    }
                                }
                            }
                        }
                    }
                    // The total is returned even when it is 0, for example when every field
                    // already existed.
                    return copiedItems;
                }

                // Reached only when the two tenants share no feature.
                throw new VirtualEntityException("The tenant can't access to the feature.");
            }
            catch
            {
                // Every exception, including the specific ones thrown above, comes out as this
                // single DataManagementException with no inner exception.
                throw new DataManagementException("Exception while copying extended fields from parent.");
            }
        }

        /// <summary>
        /// Copy Virtual Entity Extended Fields
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="tenantId"></param>
        /// <param name="parentTenantId"></param>
        /// <returns></returns>
        private static int CopyVirtualEntityExtendedFields(string entityId, string tenantId, string parentTenantId)
        {
            IDataManagementService dataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            // Copies the parent's own extended fields onto the child's version of the entity and
            // returns the number saved. The entity key is mapped to each tenant by
            // CreateEntityForGivenTenant.
            string parentEntityId = CreateEntityForGivenTenant(entityId, parentTenantId);
            string tenantEntityId = CreateEntityForGivenTenant(entityId, tenantId);

            Dictionary<string, EntityFieldMetaData> extendedParentFields = dataManagementService.GetOwnExtendedFields(parentEntityId, parentTenantId);
            int copiedItems = 0;
            IPickupListService pickupListService = (IPickupListService)ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // The child's current fields are loaded once before the loop. Fields saved during the
            // loop are not added to this dictionary.
            Dictionary<string, EntityFieldMetaData> extendedTenantFields = dataManagementService.GetOwnExtendedFields(tenantEntityId, tenantId);

            if (extendedParentFields != null && extendedParentFields.Count > 0)
            {
                EntityMetaData parentMetaData = dataManagementService.GetEntityMetaData(parentEntityId, parentTenantId);
                // Nothing is copied unless the parent has own extended fields and metadata with at
                // least one feature.
                if (parentMetaData != null && parentMetaData.EntityFeatures != null && parentMetaData.EntityFeatures.Count > 0)
                {
                    foreach (KeyValuePair<string, EntityFieldMetaData> field in extendedParentFields)
                    {
                        // A parent field is skipped when the child already has its key or a field
                        // whose name matches ignoring case. For example, parent "Region" and child
                        // "region" means no copy.
                        if (extendedTenantFields == null || !(extendedTenantFields.ContainsKey(field.Key) || extendedTenantFields.Any(f => f.Value.Name.Equals(field.Value.Name, StringComparison.OrdinalIgnoreCase))))
                        {
                            // The parent's field object is changed in place: its identifier is
                            // cleared and its tenant is set to the child before it is saved.
                            field.Value.EntityFieldIdentifier = string.Empty;
                            field.Value.TenantId = tenantId;
                            // A linked pickup list is copied to the child and found again by name.
                            // If that lookup returns null, the field keeps the parent's list id.
                            if (!string.IsNullOrEmpty(field.Value.PickupListId))
                            {
                                PickupList list = pickupListService.GetPickupListDetails(field.Value.PickupListId);
                                if (list != null)
                                {
                                    pickupListService.CopyPickupList(field.Value.PickupListId, tenantId);
                                    PickupList newList = pickupListService.GetPickupListDetailsByName(list.Name, tenantId);
                                    if (newList != null)
                                    {
                                        field.Value.PickupListId = newList.Id;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(field.Value.ReferenceEntityId))
                            {
                                // A reference to another entity is moved to the child's version of
                                // that entity, for example "Customer$P01" becomes "Customer$C01".
                                field.Value.ReferenceEntityId = CreateEntityForGivenTenant(field.Value.ReferenceEntityId, tenantId);
                            }
                            dataManagementService.SaveFieldMetaData(tenantEntityId, tenantId, field.Value);
                            // Counted once per saved field, whatever the pickup list or reference
                            // outcome.
                            copiedItems++;
                        }
                    }
                }
            }
            return copiedItems;
        }

        /// <summary>
        /// Returns true only when the ExtnTableFormat app setting is exactly "FlatTable", compared
        /// case-sensitively. A missing, empty or different value returns false.
        /// </summary>
        private static bool CheckExtendedFieldsAppSettings()
        {
            bool performCopy = true;

            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ExtnTableFormat"]))
            {
                if (System.Configuration.ConfigurationManager.AppSettings["ExtnTableFormat"] == "FlatTable")
                {
                    performCopy = true;
                }
                else
                {
                    performCopy = false;
                }
            }
            else
            {
                performCopy = false;
            }

            return performCopy;
        }

        /// <summary>
        /// Returns the text before the first "$", for example "Invoice$T01" gives "Invoice" and
        /// "A$B$C" gives "A".
        /// </summary>
        private static string GetEntityName(string entityId)
        {
            int index = entityId.IndexOf("$");
            // A key with no "$" (index -1) or one that starts with "$" (index 0) throws instead of
            // giving an empty name.
            if (index > 0)
                return entityId.Substring(0, index);

            throw new DataManagementException("Please provide valid entity!");
        }

        private static string CreateEntityForGivenTenant(string entityId, string tenantId)
        {
            // Combines the bare name with the tenant id, not the tenant code that
            // FillEntityMetaData appends. It throws the same exception as GetEntityName for keys
            // without a usable "$".
            return GetEntityName(entityId) + "$" + tenantId;
        }

        #endregion
    }
}
