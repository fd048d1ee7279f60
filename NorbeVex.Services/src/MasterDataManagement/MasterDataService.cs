/*
 * Provides generic create, fetch, list, update, delete and child-lookup operations for any master
 * data entity type, routing each to the master data DAL resolved from the factory. Most operations
 * first check the current privilege context: when it names a privilege the user must hold it, and
 * when there is no context or no name the check is skipped. The masterDataConfiguration section
 * drives delete and child lookup: whether a record is deactivated or removed, which child
 * relations may still reference it, and which columns feed dropdown data. DbException is rewrapped
 * as MasterDataException.
 */
using System.Collections.Generic;
using System.ServiceModel.Activation;
using NorbeVex.DAL;
using NorbeVex.DAL.MasterDataManagement;
using NorbeVex.Library;
using NorbeVex.Library.Configuration;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.MasterDataManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts.MasterDataManagement;
using System.Configuration;
using System;
using System.Data.Common;
using System.Transactions;

namespace NorbeVex.Services.MasterDataManagement
{
    /// <summary>
    /// Generic over T so one service type handles any entity derived from MasterDataEntity, with
    /// the DAL for the same T resolved on each call.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class MasterDataService<T> : BaseService, IMasterDataService<T> where T : MasterDataEntity
    {
        /// <summary>
        /// Looks up the named master data entry in configuration and throws ArgumentException if it
        /// is absent. It sets the out flag from the entry's DeactivateRecord, then asks the DAL,
        /// once per configured child relation, how many rows in the tenant still point at
        /// referenceId; the first non-zero count throws MasterDataReferenceException. For example,
        /// with two relations whose counts are 0 and 3, the second one stops the delete. With no
        /// relations, the method returns right after setting the flag.
        /// </summary>
        private static void validateDelete(string masterDataName, string referenceId, string tenantId, out bool isDeactivateRecord)
        {
            MasterDataConfiguration section = (MasterDataConfiguration)ConfigurationManager.GetSection("masterDataConfiguration");

            MasterDataElement masterDataElement = section.MasterData.Get(masterDataName);

            if (masterDataElement == null)
            {
                throw new ArgumentException("MasterDataName is invalid", "masterDataName");
            }

            // The flag is set before the reference scan, but callers only act on it when no
            // exception is thrown.
            isDeactivateRecord = masterDataElement.DeactivateRecord;

            foreach (ChildRelation childRelation in masterDataElement.ChildRelations)
            {
                IMasterDataDAL<T> masterDataDal = (IMasterDataDAL<T>)DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<T>));

                if (masterDataDal.GetChildRelationRowCount(childRelation, tenantId, referenceId) != 0)
                {
                    // Passing null as the inner exception means the caller learns only that some
                    // reference exists, not which relation holds it.
                    throw new MasterDataReferenceException("Reference error", null);
                }
            }
        }

        /// <summary>
        /// Creates the master data details.
        /// </summary>
        /// <param name="masterDataEntity">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataEntity</param>
        /// <returns>System.String</returns>
        /// <exception cref="ArgumentException">MasterDataEntity is null or Empty</exception>
        /// <exception cref="MasterDataException">Exception while inserting master data details.</exception>
        /// <exception cref="UnauthorizedAccessException">Permission to access AddEmployeeDetails is denied.</exception>
        public string CreateMasterDataDetails(T masterDataEntity)
        {
            if (masterDataEntity == null)
            {
                throw new ArgumentException("MasterDataEntity is null or Empty", "masterDataEntity");
            }

            string privilegeName = string.Empty;

            // An empty privilege name, whether from no context or from a context without one,
            // skips the authorization check, so in that case the operation runs for any caller.
            PrivilegeContext ctx = Context.GetCurrentPrivilegeContext();

            if (ctx != null)
                privilegeName = ctx.PrivilegeName;

            if (!string.IsNullOrEmpty(privilegeName) && !UserIdentity.HasPrivilege(privilegeName))
            {
                throw new UnauthorizedAccessException("Permission to access AddEmployeeDetails is denied.");
            }

            try
            {
                // The DAL for T comes from the factory on each call; the service holds no DAL
                // between calls.
                IMasterDataDAL<T> masterDataDAL = (IMasterDataDAL<T>)DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<T>));

                DataCreateRequest req = new DataCreateRequest(masterDataEntity);

                // The new identifier is written back into the caller's entity as well as returned,
                // so the same object can be passed to a later update or delete.
                masterDataEntity.Identifier = masterDataDAL.Create(req);

                return masterDataEntity.Identifier;
            }
            catch(DbException exception)
            {
                throw new MasterDataException("Exception while inserting master data details.", exception);
            }
        }

        /// <summary>
        /// Fetches the master data details.
        /// </summary>
        /// <param name="masterDataName">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataName</param>
        /// <param name="referenceId">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+referenceId</param>
        /// <param name="masterDataEntity">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataEntity</param>
        /// <returns>T</returns>
        /// <exception cref="ArgumentException">MasterDataName or ReferenceId is null or Empty</exception>
        /// <exception cref="MasterDataException">Exception while fetching master data details.</exception>
        /// <exception cref="UnauthorizedAccessException">Permission to access GetEmployeeDetailsByEmployeeId is denied.</exception>
        public T FetchMasterDataDetails(string masterDataName, string referenceId, T masterDataEntity)
        {
            // Arguments are checked before the privilege check, so a bad argument is reported as
            // ArgumentException even for a caller lacking the privilege.
            if (string.IsNullOrEmpty(masterDataName))
            {
                throw new ArgumentException("MasterDataName is null or Empty", "masterDataName");
            }

            if (string.IsNullOrEmpty(referenceId))
            {
                throw new ArgumentException("ReferenceId is null or Empty", "referenceId");
            }

            string privilegeName = string.Empty;

            PrivilegeContext ctx = Context.GetCurrentPrivilegeContext();

            if (ctx != null)
                privilegeName = ctx.PrivilegeName;

            if (!string.IsNullOrEmpty(privilegeName) && !UserIdentity.HasPrivilege(privilegeName))
            {
                throw new UnauthorizedAccessException("Permission to access GetEmployeeDetailsByEmployeeId is denied.");
            }
            
            try
            {
                IMasterDataDAL<T> masterDataDAL = (IMasterDataDAL<T>)DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<T>));
                // Both properties are set on the resolved DAL before Fetch is called, so the DAL
                // has the name and entity for this call when it reads the request.
                masterDataDAL.MasterDataName = masterDataName;
                masterDataDAL.MasterData = masterDataEntity;

                // The tenant comes from the current user identity, not from any argument.
                DataFetchRequest req = new DataFetchRequest(referenceId, UserIdentity.TenantID);

                return masterDataDAL.Fetch(req);
            }
            catch(DbException exception)
            {
                throw new MasterDataException("Exception while fetching master data details.", exception);
            }
        }

        /// <summary>
        /// Fetches the master data list.
        /// </summary>
        /// <param name="masterDataName">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataName</param>
        /// <param name="tenantId">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+tenantId</param>
        /// <param name="masterDataEntity">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataEntity</param>
        /// <returns>System.Collections.Generic.Dictionary\`2[System.String,T]</returns>
        /// <exception cref="ArgumentException">MasterDataName is null or Empty</exception>
        /// <exception cref="MasterDataException">Exception while fetching master data details.</exception>
        /// <exception cref="UnauthorizedAccessException">Permission to access SearchEmployeeDetails is denied.</exception>
        public Dictionary<string, T> FetchMasterDataList(string masterDataName, string tenantId, T masterDataEntity)
        {
            if (string.IsNullOrEmpty(masterDataName))
            {
                throw new ArgumentException("MasterDataName is null or Empty", "masterDataName");
            }

            string privilegeName = string.Empty;

            PrivilegeContext ctx = Context.GetCurrentPrivilegeContext();

            if (ctx != null)
                privilegeName = ctx.PrivilegeName;

            if (!string.IsNullOrEmpty(privilegeName) && !UserIdentity.HasPrivilege(privilegeName))
            {
                throw new UnauthorizedAccessException("Permission to access SearchEmployeeDetails is denied.");
            }

            try
            {
                DataScope dataScope = null;
                EntityBasedDataScope entityBasedDataScope = null;
                // The search condition limits results to the current user's tenant and to records
                // whose Status is true, which is the flag DeleteMasterDataDetails clears when it
                // deactivates instead of deleting, so deactivated records drop out of this list.
                MasterDataSearchCondition condition = new MasterDataSearchCondition();
                condition.TenantId = UserIdentity.TenantID;
                condition.Status = true;

                IMasterDataDAL<T> masterDataDAL = (IMasterDataDAL<T>)DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<T>));
                masterDataDAL.MasterDataName = masterDataName;
                masterDataDAL.MasterData = masterDataEntity;

                DataSearchRequest req = new DataSearchRequest(condition, dataScope, entityBasedDataScope);

                // EntityIdentifier is read from masterDataEntity, so that argument must be
                // non-null even though only masterDataName is checked above.
                req.EntityIdentifier = masterDataEntity.EntityIdentifier;

                return masterDataDAL.Search(req);
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while fetching master data details.", exception);
            }
        }

        /// <summary>
        /// Updates the master data details.
        /// </summary>
        /// <param name="masterDataEntity">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataEntity</param>
        /// <exception cref="ArgumentException">MasterDataEntity is null or Empty</exception>
        /// <exception cref="MasterDataException">Exception while updating master data details.</exception>
        /// <exception cref="UnauthorizedAccessException">Permission to access UpdateEmployeeDetails is denied.</exception>
        public void UpdateMasterDataDetails(T masterDataEntity)
        {
            if (masterDataEntity == null)
            {
                throw new ArgumentException("MasterDataEntity is null or Empty", "masterDataEntity");
            }

            string privilegeName = string.Empty;

            PrivilegeContext ctx = Context.GetCurrentPrivilegeContext();

            if (ctx != null)
                privilegeName = ctx.PrivilegeName;

            if (!string.IsNullOrEmpty(privilegeName) && !UserIdentity.HasPrivilege(privilegeName))
            {
                throw new UnauthorizedAccessException("Permission to access AddEmployeeDetails is denied.");
            }

            try
            {
                IMasterDataDAL<T> masterDataDAL = (IMasterDataDAL<T>)DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<T>));

                // The update is keyed by the entity's own Identifier, so the entity must already
                // carry the key returned by CreateMasterDataDetails.
                DataUpdateRequest req = new DataUpdateRequest(masterDataEntity.Identifier, masterDataEntity);

                masterDataDAL.Update(req);
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while updating master data details.", exception);
            }
        }

        /// <summary>
        /// Deletes the master data details.
        /// </summary>
        /// <param name="masterDataEntity">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataEntity</param>
        /// <exception cref="ArgumentException">MasterDataEntity is null or Empty</exception>
        /// <exception cref="MasterDataException">Exception while deleting master data details.</exception>
        /// <exception cref="UnauthorizedAccessException">Permission to access DeleteEmployeeDetails is denied.</exception>
        public void DeleteMasterDataDetails(T masterDataEntity)
        {
            if (masterDataEntity == null)
            {
                throw new ArgumentException("MasterDataEntity is null or Empty", "masterDataEntity");
            }

            string privilegeName = string.Empty;

            PrivilegeContext ctx = Context.GetCurrentPrivilegeContext();

            if (ctx != null)
                privilegeName = ctx.PrivilegeName;

            if (!string.IsNullOrEmpty(privilegeName) && !UserIdentity.HasPrivilege(privilegeName))
            {
                throw new UnauthorizedAccessException("Permission to access AddEmployeeDetails is denied.");
            }
            
            try
            {
                bool isDeactivate = false;

                IMasterDataDAL<T> masterDataDAL = (IMasterDataDAL<T>)DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<T>));
                // The reference check runs before any change, so a record still referenced by a
                // child relation is neither deactivated nor deleted. Its ArgumentException or
                // MasterDataReferenceException escapes the DbException catch as thrown, while a
                // DbException from the row counts is wrapped. The tenant used is the entity's own
                // TenantId, not the current user's.
                validateDelete(masterDataEntity.MasterDataName, masterDataEntity.Identifier, masterDataEntity.TenantId, out isDeactivate);

                // When configuration asks for deactivation, the record is kept and updated with
                // Status false, which hides it from FetchMasterDataList; otherwise the DAL deletes
                // it.
                if (isDeactivate)
                {
                    // This also changes the caller's entity, so after the call its Status reads
                    // false.
                    masterDataEntity.Status = false;
                    DataUpdateRequest upReq = new DataUpdateRequest(masterDataEntity.Identifier, masterDataEntity);
                    masterDataDAL.Update(upReq);
                }
                else
                {
                    DataDeleteRequest delReq = new DataDeleteRequest(masterDataEntity.Identifier, masterDataEntity);
                    // The delete request carries the full entity as well as its identifier.
                    masterDataDAL.Delete(delReq);
                }
            }
            catch(DbException exception)
            {
                throw new MasterDataException("Exception while deleting master data details.", exception);
            }
        }


        /// <summary>
        /// Gets the child relation data.
        /// </summary>
        /// <param name="masterDataName">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+masterDataName</param>
        /// <param name="tenantId">The NorbeVex.Services.MasterDataManagement.MasterDataService`1+tenantId</param>
        /// <returns>NorbeVex.Model.MasterDataManagement.ChildRelationData</returns>
        /// <exception cref="ArgumentException">MasterDataName is null or Empty | MasterDataName is invalid</exception>
        /// <exception cref="MasterDataException">Exception while fetching child data details.</exception>
        /// <exception cref="UnauthorizedAccessException">Permission to access AddEmployeeDetails is denied.</exception>
        public ChildRelationData GetChildRelationData(string masterDataName, string tenantId)
        {
            if (string.IsNullOrEmpty(masterDataName))
            {
                throw new ArgumentException("MasterDataName is null or Empty", "masterDataName");
            }

            // The configuration lookup sits outside the try, so an unknown name surfaces as
            // ArgumentException rather than MasterDataException.
            MasterDataConfiguration section = (MasterDataConfiguration)ConfigurationManager.GetSection("masterDataConfiguration");

            MasterDataElement masterDataElement = section.MasterData.Get(masterDataName);

            if (masterDataElement == null)
            {
                throw new ArgumentException("MasterDataName is invalid", "masterDataName");
            }

            try
            {
                // The result is keyed by column name, with one entry per ChildRelation column and
                // one per PickupList column that has a list id and returns values; columns of
                // other kinds contribute nothing. A repeated column name would make Dictionary.Add
                // throw ArgumentException.
                ChildRelationData data = new ChildRelationData();

                data.MasterDataName = masterDataName;

                data.ChildData = new Dictionary<string, ChildData>();

                foreach (MasterDataColumnElement columnElement in masterDataElement.Columns)
                {
                    switch (columnElement.DisplayAs)
                    {
                        case DisplayAs.ChildRelation:

                            // A column's ChildPrivilege, when set, must be held by the user;
                            // lacking it aborts the whole call, not just that column, since
                            // UnauthorizedAccessException is not caught here.
                            if (!string.IsNullOrEmpty(columnElement.ChildPrivilege) && !UserIdentity.HasPrivilege(columnElement.ChildPrivilege))
                            {
                                throw new UnauthorizedAccessException("Permission to access AddEmployeeDetails is denied.");
                            }

                            IMasterDataDAL<T> masterDataDal = (IMasterDataDAL<T>)DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<T>));

                            // Child rows are read for the current user's tenant, while the pickup
                            // values below use the tenantId argument.
                            data.ChildData.Add(columnElement.Name, masterDataDal.GetChildData(columnElement, UserIdentity.TenantID));
                            break;
                        case DisplayAs.PickupList:

                            // The pickup list service is located once per PickupList column,
                            // before checking whether the column has a list id.
                            IPickupListService pickupListServiceObj = (IPickupListService)ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

                            if (!string.IsNullOrEmpty(columnElement.PickupListId))
                            {
                                ChildData child = null;

                                List<NorbeVex.Model.Configuration.PickupListValue> values = pickupListServiceObj.GetPickupListValues(columnElement.PickupListId, tenantId);

                                // A null result leaves the column out of the dictionary, while an
                                // empty result still adds an empty dropdown.
                                if (values != null)
                                {
                                    child = new ChildData();
                                    child.ChildType = ChildType.Dropdown;
                                    child.IdValueCollection = new Dictionary<string, string>();

                                    foreach (NorbeVex.Model.Configuration.PickupListValue value in values)
                                    {
                                        // Items map ItemId to ItemName; a repeated ItemId makes
                                        // Add throw ArgumentException, which passes through
                                        // uncaught.
                                        child.IdValueCollection.Add(value.ItemId, value.ItemName);
                                    }
                                    data.ChildData.Add(columnElement.Name, child);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                }

                return data;
            }
            catch(DbException exception)
            {
                throw new MasterDataException("Exception while fetching child data details.", exception);
            }
        }
    }
}
