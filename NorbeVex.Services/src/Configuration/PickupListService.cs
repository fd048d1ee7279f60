/*
 * Manages pickup lists, their values, mappings between values, and the relationship records that
 * link lists, on behalf of a tenant. Most public methods follow the same pattern: validate the
 * arguments with Guard, check a privilege through the access control service, then call the pickup
 * list DAL. Any DbException is rethrown as a PickupListException. Many reads first resolve the
 * tenant whose configuration applies through GetParentTenantId, and several reads use
 * PickupListCacheService as a cache-aside layer that the write methods clear afterwards. The copy
 * methods build on the public add and read methods to give a child tenant its own copies of the
 * parent's lists, values and relationships.
 */
#region Namespace Imports using directives.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Transactions;
using NorbeVex.DAL.Configuration;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.Configuration;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts.DataManagement;
#endregion

namespace NorbeVex.Services.Configuration
{
    /// <summary>
    /// This class provides the service methods for pickuplist management.
    /// This class inherits IPickupListService interface.
    /// </summary>
    /// <seealso cref="NorbeVex.ServiceContracts.Configuration.IPickupListService"/>
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class PickupListService : IPickupListService
    {
        /// <summary>
        /// The configuration module identifier.
        /// </summary>
        private const string ConfigurationModuleId = "047c28f6-aba3-e111-98c8-000000000000";

        /// <summary>
        /// The extended field setting code for using the parent's lookup settings.
        /// </summary>
        private const string LookUpParentSettingCode = "LookUpParentSetting";

        /// <summary>
        /// Gets the parent tenant code, if not then return the same.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>        
        private static string GetParentTenantId(string tenantId)
        {
            // Asks the tenant access service, for the configuration module, which tenant's
            // configuration settings apply to tenantId. The reads below pass this resolved id, not
            // the caller's id, to the DAL and to the cache keys. As a result, tenants that resolve
            // to the same id share one cache entry.
            return (ServiceLocator.GetServiceImplementation<ITenantAccessService>()).GetParentTenantForConfigurationSettings(tenantId, ConfigurationModuleId);
        }

        /// <summary>
        /// Checks whether the privilege is available.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <param name="errorMessage">The error message.</param>
        private static void CheckAccess(string privilege, string errorMessage)
        {
            // The check works on the privileges of the current caller, held by the access control
            // service; no tenant is passed in.
            IAccessControlService accessService = ServiceLocator.GetServiceImplementation<IAccessControlService>();

            if (!accessService.CheckPrivilege(privilege))
            {
                // Every catch block in this class catches only DbException,
                // DataManagementException or DuplicateRelationshipMetaDataException. This
                // exception therefore reaches the caller unwrapped, not as a PickupListException.
                throw new UnauthorizedAccessException(errorMessage);
            }
        }

        /// <summary>
        /// Copies the pickup list and values if they do not match with the target.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="parentTenantId">The parent tenant id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="ownPickuplist">The own pickuplist.</param>
        /// <returns>returns the count</returns>
        private int CopyPickupListAndValues(PickupList item, string parentTenantId, string tenantId, List<PickupList> ownPickuplist)
        {
            // Counts only the values inserted, not the lists. Example: the parent list has values
            // A, B and C, and the child already has a same-named list that holds "b". Then A and C
            // are copied and the result is 2. If the list is newly created but the parent has no
            // values, the result is 0.
            int copyCount = 0;
            // Captured before item.Id is overwritten below. The parent values must still be read
            // with the parent's list id after the item has been re-addressed to the child.
            string sourcePickupListId = item.Id;
            string targetPickupListId = string.Empty;

            // Names are compared case-insensitively, so a child list named "colours" counts as a
            // match for a parent list named "Colours". A null own-list collection is treated as
            // "no match".
            if (ownPickuplist == null || ownPickuplist.Where(x => x.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)).Count() == 0)
            {
                //copy the pickup list definition to child
                item.Id = string.Empty;
                // The record is re-addressed to the child tenant. AddPickupList then runs its own
                // privilege check and duplicate-name check, so copying needs the AddPickupList
                // privilege, and a name clash raises DataException there.
                item.TenantCode = tenantId;
                // The chained assignment writes the new id both into the item and into
                // targetPickupListId. AddPickupList throws if the DAL returns an empty id, so an
                // empty value cannot come from this branch.
                targetPickupListId = item.Id = this.AddPickupList(item);
            }
            else
            {
                // When several child lists share the name, First picks the first one in the order
                // the DAL returned them. Values are then merged into that list.
                targetPickupListId = ownPickuplist.Where(x => x.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)).First().Id;
            }

            // Value copying is skipped when no target id is known, which can only come from the
            // matched child list carrying an empty Id.
            if (!string.IsNullOrEmpty(targetPickupListId))
            {
                //get the pickup list values from parent
                List<PickupListValue> parentPickupListValues = GetOwnPickupListValues(sourcePickupListId, parentTenantId);

                // add the pick up list value to the child
                if (parentPickupListValues != null && parentPickupListValues.Count > 0)
                {
                    // Reads the child's existing values under the child tenant, through the
                    // all-values cache. This is the set used below to avoid inserting a value name
                    // twice.
                    List<PickupListValue> childPickupListValues = this.GetOwnAllPickupListValues(targetPickupListId, tenantId);

                    List<PickupListValue> values = new List<PickupListValue>();
                    foreach (PickupListValue val in parentPickupListValues)
                    {
                        // Value names are matched case-insensitively on ItemName, not on ItemId. A
                        // parent value whose name already exists in the child list is left out
                        // even if its ItemId differs.
                        if (childPickupListValues == null || childPickupListValues.Where(x => x.ItemName.Equals(val.ItemName, StringComparison.OrdinalIgnoreCase)).Count() == 0)
                        {
                            // The parent's value object itself is altered: its Id is cleared, and
                            // it is pointed at the target list and the child tenant before being
                            // queued.
                            val.Id = string.Empty;
                            val.PickupListId = targetPickupListId;
                            val.TenantCode = tenantId;
                            values.Add(val);
                        }
                    }
                    if (values.Count > 0)
                    {
                        // The values go in as one batch through the list overload, which runs in
                        // its own transaction scope. That overload performs no duplicate checks,
                        // so the name filter above is the only guard against repeats.
                        this.AddPickupListValue(values);
                    }
                    copyCount = copyCount + values.Count;
                }
            }
            this.GetRelationshipMetaDataDetails(tenantId, sourcePickupListId);
            return copyCount;
        }

        /// <summary>
        /// Copies the pick up list.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public int CopyPickupList(string pickupListId, string tenantId)
        {
            // Both ids are validated before the module setting is read, so empty input fails fast
            // without any service calls.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("pickupListId", pickupListId);

            // The tenant's module configuration setting for the configuration module is compared
            // ordinally with LookUpParentSettingCode. When the tenant is set to read its parent's
            // lookups, copying is refused with a PickupListException.
            if ((ServiceLocator.GetServiceImplementation<IModuleConfigurationSettingService>()).GetModuleConfigurationSettingValue(tenantId, ConfigurationModuleId) == LookUpParentSettingCode)
            {
                throw new PickupListException("Cannot copy pickup list if the extended field setting is PARENT_SETTING.");
            }
            int copyCount = 0;
            // Uses ITenantAccessService.GetParentTenantId directly, rather than the
            // GetParentForConfigurationSettings call in the private GetParentTenantId helper. The
            // parent values are read under this id.
            string parentId = ServiceLocator.GetServiceImplementation<ITenantAccessService>().GetParentTenantId(tenantId, ConfigurationModuleId);
            // GetPickupListDetails returns null unless the list's TenantCode is blank or equals
            // the current user's TenantID. The copy only proceeds, and a count above 0 is only
            // possible, when that holds.
            PickupList parentPickupList = GetPickupListDetails(pickupListId);

            if (parentPickupList != null)
            {
                List<PickupList> ownPickupList = GetOwnAllPickupLists(tenantId);
                // There is no outer transaction here. A list created by the copy stays in place
                // even if the value batch inserted afterwards fails.
                copyCount = CopyPickupListAndValues(parentPickupList, parentId, tenantId, ownPickupList);
            }
            return copyCount;
        }

        /// <summary>
        /// Copies all pickup lists from parent.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public int CopyAllPickupListsFromParent(string tenantId)
        {
            // The same checks as CopyPickupList apply: the tenant id is required, and copying is
            // refused when the tenant is set to use its parent's lookup settings.
            Guard.NullOrEmpty("tenantId", tenantId);

            if ((ServiceLocator.GetServiceImplementation<IModuleConfigurationSettingService>()).GetModuleConfigurationSettingValue(tenantId, ConfigurationModuleId) == LookUpParentSettingCode)
            {
                throw new PickupListException("Cannot copy pickup list if the extended field setting is PARENT_SETTING.");
            }
            int copyCount = 0;
            // The parent is resolved once, and the same id is used both to read the parent's lists
            // and to read their values inside the copy.
            string parentId = ServiceLocator.GetServiceImplementation<ITenantAccessService>().GetParentTenantId(tenantId, ConfigurationModuleId);
            // GetOwnPickupLists reads with the parent id as given, without resolving it further,
            // and is called before the transaction scope opens.
            List<PickupList> parentPickupLists = GetOwnPickupLists(parentId);

            // Required joins an ambient transaction if one exists, and otherwise starts one. The
            // value batches inside CopyPickupListAndValues also use Required, so every insert here
            // commits or rolls back together.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
            {
                if (parentPickupLists != null && parentPickupLists.Count > 0)
                {
                    // The child's lists are read once and not refreshed inside the loop. A list
                    // created for one parent item is not seen when a later parent item with the
                    // same name is processed, so AddPickupList's duplicate-name check decides that
                    // case.
                    List<PickupList> ownPickupLists = GetOwnAllPickupLists(tenantId);
                    foreach (PickupList item in parentPickupLists)
                    {
                        // Sums the number of values copied per list; see CopyPickupListAndValues
                        // for how each count is formed.
                        copyCount = copyCount + CopyPickupListAndValues(item, parentId, tenantId, ownPickupLists);
                    }
                }
                // Relationships are copied even when the parent has no pickup lists. They run
                // inside the same scope, so a failure there also undoes the list and value
                // inserts.
                CopyRelationships(tenantId, parentId);
                // Reached only if nothing above threw. Disposing the scope without this call rolls
                // back everything done inside it.
                scope.Complete();
            }
            return copyCount;
        }

        /// <summary>
        /// Copies the relationships of target with source.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="parentTenantId">The parent tenant id.</param>
        private void CopyRelationships(string tenantId, string parentTenantId)
        {
            // Both lists are read with the ids as given, through the Own variant, so each side is
            // that tenant's own relationship rows and not a resolved parent's.
            List<NorbeVex.Model.Configuration.RelationshipMetaData> parentRelationshipList = GetOwnRelationshipMetaData(parentTenantId);
            List<NorbeVex.Model.Configuration.RelationshipMetaData> childRelationshipList = GetOwnRelationshipMetaData(tenantId);

            foreach (NorbeVex.Model.Configuration.RelationshipMetaData parentRelationship in parentRelationshipList)
            {
                // The DAL produces the child tenant's version of each parent relationship. A null
                // result means that relationship is not copied.
                RelationshipMetaData item = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().CopyRelationShipMetaData(parentRelationship, tenantId);

                if (item != null)
                {
                    // Starts as valid and is cleared on the first child relationship that links
                    // the same two ends.
                    bool isValid = true;
                    foreach (NorbeVex.Model.Configuration.RelationshipMetaData childRelation in childRelationshipList)
                    {
                        // The two ends are compared in both directions and case-insensitively.
                        // Example: if the child already has SourceId X with TargetId Y, a copied
                        // record with SourceId Y and TargetId X is also treated as present and
                        // skipped.
                        if ((childRelation.SourceId.Equals(item.SourceId, StringComparison.OrdinalIgnoreCase) && childRelation.TargetId.Equals(item.TargetId, StringComparison.OrdinalIgnoreCase)) ||
                            (childRelation.TargetId.Equals(item.SourceId, StringComparison.OrdinalIgnoreCase) && childRelation.SourceId.Equals(item.TargetId, StringComparison.OrdinalIgnoreCase)))
                        {
                            isValid = false;
                            break;
                        }
                    }
                    // AddRelationshipMetaData repeats a duplicate check in the DAL. Its
                    // DuplicateRelationshipMetaDataException is swallowed so one existing record
                    // does not stop the rest of the loop, while other exceptions still escape and
                    // end the enclosing transaction.
                    try
                    {
                        if (isValid)
                        {
                            this.AddRelationshipMetaData(item);
                        }
                    }
                    catch (DuplicateRelationshipMetaDataException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gets all pickup lists (sent in the request tenantId and its parent tenantIds data).
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupList> GetAllPickupLists(string tenantId)
        {
            // Returns the lists of the resolved tenant from the DAL's GetAllPickupLists call.
            // GetPickupLists, below, makes the DAL's GetPickupLists call instead.
            Guard.NullOrEmpty("tenantId", tenantId);
            CheckAccess(PrivilegeConstants.ViewPickupList, "Permission to view pickup list is denied.");

            try
            {
                string parentTenantId = GetParentTenantId(tenantId);
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetAllPickupLists(parentTenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while fetching pickup list details.", ex);
            }
        }

        /// <summary>
        /// Activates the pickup list.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <exception cref="PickupListException"></exception>
        public void ActivatePickupList(string pickupListId)
        {
            // Activation needs the AddPickupList privilege; there is no separate activate
            // privilege.
            Guard.NullOrEmpty("pickupListId", pickupListId);
            CheckAccess(PrivilegeConstants.AddPickupList, "Permission to activate pickup list is denied.");

            try
            {
                IPickupListDAL pickuplistDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                // The list is activated first and its values second, as two separate DAL calls
                // with no transaction. A failure in the second call leaves the list active.
                pickuplistDAL.ActivatePickupList(pickupListId);
                pickuplistDAL.ActivatePickupListValues(pickupListId);
                // Only the cached list entry is cleared. Value caches for this list are left as
                // they are.
                PickupListCacheService.RemovePickupListFromCache(pickupListId);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while activating Pickup list details. Pickup List Identifier : {0}", pickupListId), ex);
            }
            catch (NorbeVex.ServiceContracts.DataManagement.DataManagementException ex)
            {
                // A DataManagementException raised while activating is wrapped in a
                // PickupListException with the list id in its message.
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while activating pickuplist dependency.Pickup List Identifier : {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Gets the pickup lists.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupList> GetPickupLists(string tenantCode)
        {
            Guard.NullOrEmpty("tenantCode", tenantCode);
            CheckAccess(PrivilegeConstants.ViewPickupList, "Permission to access view pickup list is denied.");

            try
            {
                // Resolves the applicable tenant before the read, so a child without its own
                // configuration sees the resolved tenant's lists.
                string parentTenantId = GetParentTenantId(tenantCode);
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupLists(parentTenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while fetching pickup list details.", ex);
            }
        }

        /// <summary>
        /// Gets the own pickup lists.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupList> GetOwnPickupLists(string tenantId)
        {
            // Unlike GetPickupLists, no parent resolution takes place. The DAL is queried with
            // tenantId exactly as given, which lets the copy methods read a parent's lists by
            // passing the parent's id.
            Guard.NullOrEmpty("tenantId", tenantId);
            CheckAccess(PrivilegeConstants.ViewPickupList, "Permission to access view pickup list is denied.");

            try
            {
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupLists(tenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while fetching pickup list details.", ex);
            }
        }

        /// <summary>
        /// Gets the own all pickup lists.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupList> GetOwnAllPickupLists(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            CheckAccess(PrivilegeConstants.ViewPickupList, "Permission to access view pickup list is denied.");

            try
            {
                // This is the Own counterpart of GetAllPickupLists: it makes the same DAL call,
                // but with tenantId as given rather than the resolved tenant.
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetAllPickupLists(tenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while fetching pickup list details.", ex);
            }
        }

        /// <summary>
        /// Gets the pickup list details by name.
        /// </summary>
        /// <param name="pickupListName">Name of the pickup list.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupList GetPickupListDetailsByName(string pickupListName, string tenantId)
        {
            Guard.NullOrEmpty("pickupListName", pickupListName);
            Guard.NullOrEmpty("tenantId", tenantId);
            CheckAccess(PrivilegeConstants.ViewPickupList, "Permission to access view pickup list is denied.");

            try
            {
                // The name and tenant are passed straight to the DAL. This method neither resolves
                // a parent tenant nor uses the cache.
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupListDetailsByName(pickupListName, tenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list details. Pickup List Name : {0}", pickupListName), ex);
            }
        }

        /// <summary>
        /// Gets the pickup list details.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupList GetPickupListDetails(string pickupListId)
        {
            Guard.NullOrEmpty("pickupListId", pickupListId);
            CheckAccess(PrivilegeConstants.ViewPickupList, "Permission to access view pickup list is denied.");

            try
            {
                // This is a cache-aside read keyed only by pickupListId. Add, update, activate and
                // deactivate clear this entry.
                PickupList pickupList = PickupListCacheService.GetPickupListFromCache(pickupListId);

                if (pickupList == null)
                {
                    // On a cache miss the DAL result is stored under the same id, including any
                    // list that the tenant filter below then hides.
                    pickupList = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupListDetails(pickupListId);
                    PickupListCacheService.AddPickupListToCache(pickupList, pickupListId);
                }
                // A list is visible only if it has no TenantCode or its TenantCode equals
                // UserIdentity.TenantID using case-sensitive ordinal Equals. Example: a list with
                // TenantCode "T1" read by a user of tenant "T2" gives null, even when it is
                // cached.
                return pickupList != null && (string.IsNullOrWhiteSpace(pickupList.TenantCode) || (pickupList.TenantCode.Equals(UserIdentity.TenantID)))
                    ? pickupList
                    : null;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list details.Pickup List Identifier : {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Gets the pickup list detailsFor array of identifiers.
        /// </summary>
        /// <param name="pickupListIds">The pickup list id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public Dictionary<string, PickupList> GetPickupListDetails(string[] pickupListIds)
        {
            // The whole array must be non-null and non-empty. The DAL returns a dictionary, and
            // the cache is not used for this overload.
            Guard.NullOrEmptyEnumerable<string>("pickupListIds", pickupListIds);
            CheckAccess(PrivilegeConstants.ViewPickupList, "Permission to access view pickup list is denied.");

            try
            {
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupListDetails(pickupListIds);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list details.Pickup List Identifier : {0}", pickupListIds), ex);
            }
        }

        /// <summary>
        /// Adds the pickup list.
        /// </summary>
        /// <param name="pickupList">The pickup list.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public string AddPickupList(PickupList pickupList)
        {
            // The name is validated before the privilege check, so a null list raises a Guard
            // exception even for a caller without the privilege.
            Guard.Null("pickupList", pickupList);
            Guard.NullOrEmpty("pickupList.Name", pickupList.Name, true);
            CheckAccess(PrivilegeConstants.AddPickupList, "Permission to add pickup list is denied.");

            try
            {
                IPickupListDAL pickuplistDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                // duplicate check
                if (pickuplistDAL.CheckPickupListDuplicateName(pickupList))
                {
                    // DataException is not a DbException, so it leaves the method unwrapped.
                    // Callers see it, and not a PickupListException, when the name is already
                    // taken.
                    throw new DataException(string.Format(CultureInfo.InvariantCulture, "Pickup list name is already exists. Name : {0}", pickupList.Name));
                }

                // The new id is written back into the passed object as well as returned.
                // CopyPickupListAndValues depends on this.
                string pickupListId = pickupList.Id = pickuplistDAL.AddPickupList(pickupList);
                // The cache entry is cleared before the empty-id check, using whatever id the DAL
                // returned.
                PickupListCacheService.RemovePickupListFromCache(pickupListId);
                
                if (string.IsNullOrEmpty(pickupListId))
                {
                    // The PickupListException thrown here is outside the DbException catch, so it
                    // reaches the caller as thrown, with a null inner exception.
                    throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Pickup list details not inserted successfully.Name : {0}", pickupList.Name), null);
                }
                return pickupListId;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while inserting Pickup list details. Name : {0}", pickupList.Name), ex);
            }
        }

        /// <summary>
        /// Updates the pickup list.
        /// </summary>
        /// <param name="pickupList">The pickup list.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public string UpdatePickupList(PickupList pickupList)
        {
            // Here the privilege is checked before any argument validation, so an unauthorized
            // caller gets UnauthorizedAccessException even with a null list.
            CheckAccess(PrivilegeConstants.UpdatePickupList, "Permission to access update pickup list is denied.");

            Guard.Null("pickupList", pickupList);
            Guard.NullOrEmpty("pickupList.Id", pickupList.Id, true);
            Guard.NullOrEmpty("pickupList.Name", pickupList.Name, true);

            try
            {
                IPickupListDAL pickuplistDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                // duplicate check
                if (pickuplistDAL.CheckPickupListDuplicateName(pickupList))
                {
                    // Uses the same duplicate-name check as AddPickupList. The DataException
                    // passes through unwrapped.
                    throw new DataException(string.Format(CultureInfo.InvariantCulture, "Pickup list name is already exists. Name : {0}", pickupList.Name));
                }

                string pickupListId = pickuplistDAL.UpdatePickupList(pickupList);

                // Clears the cache entry under the id the DAL returned, before that id is checked
                // for being empty.
                PickupListCacheService.RemovePickupListFromCache(pickupListId);

                if (string.IsNullOrEmpty(pickupListId))
                {
                    throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Pickup list details not updated successfully.Name : {0}", pickupList.Name), null);
                }
                return pickupListId;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while updating Pickup list details. Name  :{0}", pickupList.Name), ex);
            }
        }

        /// <summary>
        /// Deactivates the pickup list.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <exception cref="PickupListException"></exception>
        public void DeactivatePickupList(string pickupListId)
        {
            Guard.NullOrEmpty("pickupListId", pickupListId);
            CheckAccess(PrivilegeConstants.DeletePickupList, "Permission to access delete pickup list is denied.");


            try
            {
                // The data management service reports whether the list is still in use.
                // Deactivation goes ahead only when it reports false.
                if (!ServiceLocator.GetServiceImplementation<IDataManagementService>().CheckPickupListDependency(pickupListId))
                {
                    IPickupListDAL pickuplistDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                    // The list is deactivated first and its values second, as two separate DAL
                    // calls with no transaction. The cached list is cleared only after both calls
                    // succeed.
                    pickuplistDAL.DeactivatePickupList(pickupListId);
                    pickuplistDAL.DeactivatePickupListValues(pickupListId);
                    PickupListCacheService.RemovePickupListFromCache(pickupListId);
                }
                else
                {
                    // A list that is in use raises DataException. Because this is not a
                    // DbException, it reaches the caller unwrapped.
                    throw new DataException(string.Format(CultureInfo.InvariantCulture, "This pickup list is being used. Pickup List Identifier : {0}", pickupListId));
                }
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting Pickup list details. Pickup List Identifier : {0}", pickupListId), ex);
            }
            catch (NorbeVex.ServiceContracts.DataManagement.DataManagementException ex)
            {
                // A DataManagementException from the dependency check is wrapped in a
                // PickupListException, with the list id in the message.
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while checking pickuplist dependency.Pickup List Identifier : {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Activates the pickup list value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <exception cref="PickupListException"></exception>
        public void ActivatePickupListValue(string pickupListValueId, string pickupListId, string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("pickupListId", pickupListId);
            Guard.NullOrEmpty("pickupListValueId", pickupListValueId);
            CheckAccess(PrivilegeConstants.AddPickupListValue, "Permission to activate pickup values list is denied.");

            try
            {
                // The DAL receives all three ids. The caches are then cleared at three levels so
                // the next read goes back to the DAL.
                DALImplementationFactory.GetDALImplementation<IPickupListDAL>().ActivatePickupListValue(pickupListValueId, pickupListId, tenantId);
                // Clears the single-value entry keyed by value id and list id, then the two
                // list-level value caches keyed by list id and the tenantId passed in.
                PickupListCacheService.RemovePickupListValueFromCache(pickupListValueId, pickupListId);
                PickupListCacheService.RemovePickupListValuesFromCache(pickupListId, tenantId);
                PickupListCacheService.RemoveAllPickupListValuesFromCache(pickupListId, tenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while activating Pickup list value details. Pickup List Identifier: {0} ,Pickup List Value Identifier : {1}", pickupListId, pickupListValueId), ex);
            }
        }

        /// <summary>
        /// Gets all pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupListValue> GetAllPickupListValues(string pickupListId, string tenantId)
        {
            Guard.NullOrEmpty("pickupListId", pickupListId);

            try
            {
                // A null or empty tenantId skips parent resolution, and the empty string becomes
                // both the DAL argument and part of the cache key.
                string parentTenatCode = string.IsNullOrEmpty(tenantId) ? string.Empty : GetParentTenantId(tenantId);
                // The cache key is the list id plus the resolved tenant code. Children that
                // resolve to the same tenant therefore share one entry.
                List<PickupListValue> pickupListValueList = PickupListCacheService.GetAllPickupListValuesFromCache(pickupListId, parentTenatCode);
                
                if (pickupListValueList == null)
                {
                    pickupListValueList =  DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetAllPickupListValues(pickupListId, parentTenatCode);
                    // Whatever the DAL returned is cached under the same key as the lookup.
                    // GetOwnAllPickupListValues reads and writes this same cache.
                    PickupListCacheService.AddAllPickupListValuesToCache(pickupListValueList, pickupListId, parentTenatCode);
                }
                return pickupListValueList;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching all Pickup list values details. Pickup List Identifier : {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Gets all pickup list values for an array of identifiers.
        /// </summary>
        /// <param name="pickupListIds">The pickup list ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public Dictionary<string, List<PickupListValue>> GetAllPickupListValues(string[] pickupListIds, string tenantId)
        {
            Guard.NullOrEmptyEnumerable<string>("pickupListIds", pickupListIds);

            try
            {
                // Tenant handling is the same as in the single-list overload, but this overload
                // always goes to the DAL and never touches the cache.
                string parentTenatCode = string.IsNullOrEmpty(tenantId) ? string.Empty : GetParentTenantId(tenantId);
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetAllPickupListValues(pickupListIds, parentTenatCode);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching all Pickup list values details. Pickup List Identifier : {0}", pickupListIds), ex);
            }
        }

        /// <summary>
        /// Gets the pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupListValue> GetPickupListValues(string pickupListId, string tenantCode)
        {
            Guard.NullOrEmpty("pickupListId", pickupListId);

            try
            {
                // A null or empty tenantCode means an empty-string key; otherwise the code is
                // resolved to the applicable tenant.
                string parentTenatCode = string.IsNullOrEmpty(tenantCode) ? string.Empty : GetParentTenantId(tenantCode);
                // Shares its cache with GetOwnPickupListValues. When the codes match, an entry
                // filled by one method is served to the other.
                List<PickupListValue> pickupListValueList = PickupListCacheService.GetPickupListValuesFromCache(pickupListId, parentTenatCode);
                
                if (pickupListValueList == null)
                {
                    pickupListValueList = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupListValues(pickupListId, parentTenatCode);
                    PickupListCacheService.AddPickupListValuesToCache(pickupListValueList, pickupListId,parentTenatCode);
                }
                return pickupListValueList;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list values details. Pickup List Identifier : {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Gets the own pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupListValue> GetOwnPickupListValues(string pickupListId, string tenantCode)
        {
            // Differs from GetPickupListValues in two ways: it requires the ViewPickupListValue
            // privilege, and it uses tenantCode unchanged, with no parent resolution. The copy
            // methods use it to read a parent's values by the parent's own id.
            Guard.NullOrEmpty("pickupListId", pickupListId);
            CheckAccess(PrivilegeConstants.ViewPickupListValue, "Permission to access view pickup values list is denied.");

            try
            {
                // The cache key is the list id plus tenantCode exactly as given. tenantCode is not
                // guarded, so a null code is passed on to both the cache and the DAL.
                List<PickupListValue> pickupListValueList = PickupListCacheService.GetPickupListValuesFromCache(pickupListId, tenantCode);
                
                if (pickupListValueList == null)
                {
                    pickupListValueList = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupListValues(pickupListId, tenantCode);
                    PickupListCacheService.AddPickupListValuesToCache(pickupListValueList, pickupListId, tenantCode);
                }
                return pickupListValueList;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list values details. Pickup List Identifier : {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Gets the own all pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<PickupListValue> GetOwnAllPickupListValues(string pickupListId, string tenantCode)
        {
            // This is the Own counterpart of GetAllPickupListValues, and it uses the same
            // all-values cache. CopyPickupListAndValues uses it to read a child's current values
            // for its duplicate-name filter.
            Guard.NullOrEmpty("pickupListId", pickupListId);
            CheckAccess(PrivilegeConstants.ViewPickupListValue, "Permission to access view pickup values list is denied.");

            try
            {
                List<PickupListValue> pickupListValueList = PickupListCacheService.GetAllPickupListValuesFromCache(pickupListId, tenantCode);
                
                if (pickupListValueList == null)
                {
                    pickupListValueList = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetAllPickupListValues(pickupListId, tenantCode);
                    PickupListCacheService.AddAllPickupListValuesToCache(pickupListValueList, pickupListId, tenantCode);
                }
                return pickupListValueList;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list values details. Pickup List Identifier : {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Gets the pickup list value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupListValue GetPickupListValue(string pickupListValueId, string pickupListId)
        {
            Guard.NullOrEmpty("pickupListValueId", pickupListValueId);
            Guard.NullOrEmpty("pickupListId", pickupListId);
            CheckAccess(PrivilegeConstants.ViewPickupListValue, "Permission to access view pickup values list is denied.");

            try
            {
                // The single-value cache is keyed by value id and list id, with no tenant.
                // GetParentPickupListValueDetails reads and fills the same entries.
                PickupListValue pickupListValue = PickupListCacheService.GetPickupListValueFromCache(pickupListValueId, pickupListId);
                
                if (pickupListValue == null)
                {
                    // On a miss, the DAL result is cached under the same two ids, including a null
                    // result.
                    pickupListValue = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupListValue(pickupListValueId, pickupListId);
                    PickupListCacheService.AddPickupListValueToCache(pickupListValue, pickupListValueId, pickupListId);
                }
                return pickupListValue;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list values detail. Pickup List Identifier : {0}, Pickup List Value Identifier : {1}", pickupListId, pickupListValueId), ex);
            }
        }

        /// <summary>
        /// Gets the pickup list value.
        /// </summary>
        /// <param name="pickupListValueItemId">The pickup list value item identifier.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupListValue GetPickupListValue(string pickupListValueItemId, string pickupListId, string tenantCode)
        {
            Guard.NullOrEmpty("pickupListValueItemId", pickupListValueItemId);
            Guard.NullOrEmpty("pickupListId", pickupListId);
            Guard.NullOrEmpty("tenantCode", tenantCode);
            CheckAccess(PrivilegeConstants.ViewPickupListValue, "Permission to access view pickup values is denied.");

            try
            {
                // The resolved code is used only for the direct DAL lookup below.
                // GetAllPickupListValues resolves the tenant again from the original tenantCode.
                string parentTenatCode = GetParentTenantId(tenantCode);
                PickupListValue pickupListValue = null;

                // The list's values are searched first, through the cached all-values read, before
                // any single-item query is made.
                List<PickupListValue> pickupListValues = GetAllPickupListValues(pickupListId, tenantCode);

                if (pickupListValues != null && pickupListValues.Count > 0)
                {
                    // The match is on ItemId with case-sensitive Equals, not on the record Id. The
                    // first matching value is returned.
                    pickupListValue = pickupListValues.FirstOrDefault(c => (c.ItemId.Equals(pickupListValueItemId)));
                }

                if (pickupListValue == null)
                {
                    // The DAL fallback runs when the list is empty or has no match. Its result is
                    // returned without being cached.
                    pickupListValue = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetPickupListValue(pickupListValueItemId, pickupListId, parentTenatCode);
                }
                return pickupListValue;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching Pickup list values detail. Pickup List Identifier : {0}, Pickup List Value Item Identifier : {1}, Tenant Code : {2}", pickupListId, pickupListValueItemId, tenantCode), ex);
            }
        }

        /// <summary>
        /// Adds the pickup list value.
        /// </summary>
        /// <param name="pickupListValue">The pickup list value.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public string AddPickupListValue(PickupListValue pickupListValue)
        {
            // The privilege check sits between the null guard and the field guards. A null value
            // therefore fails on the Guard, but a value with an empty field fails on access first.
            Guard.Null("pickupListValue", pickupListValue);
            CheckAccess(PrivilegeConstants.AddPickupListValue, "Permission to add pickup value is denied.");
            Guard.NullOrEmpty("pickupListValue", pickupListValue.ItemId, true);
            Guard.NullOrEmpty("pickupListValue", pickupListValue.ItemName, true);
            Guard.NullOrEmpty("pickupListValue", pickupListValue.PickupListId, true);

            try
            {
                IPickupListDAL pickuplistDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                // duplicate check
                if (pickuplistDAL.CheckPickupListValueDuplicateValue(pickupListValue))
                {
                    // The value (ItemId) is checked before the name. A record that clashes on both
                    // raises the value exception.
                    throw new PickupListValueDuplicateValueException(string.Format(CultureInfo.InvariantCulture, "Value already exists. Item Identifier : {0}", pickupListValue.ItemId));
                }

                // duplicate check
                if (pickuplistDAL.CheckPickupListValueDuplicateName(pickupListValue))
                {
                    // Both duplicate exceptions are thrown inside the try block but are not
                    // DbException types, so they reach the caller unwrapped.
                    throw new PickupListValueDuplicateNameException(string.Format(CultureInfo.InvariantCulture, "Name already exists. Name : {0}", pickupListValue.ItemName));
                }

                string pickuplistValueId = pickuplistDAL.AddPickUpListValue(pickupListValue);

                // An empty id from the DAL means the insert did not produce a record, and it is
                // raised as a PickupListException with no inner exception.
                if (string.IsNullOrEmpty(pickuplistValueId))
                {
                    throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Pickup list value details not inserted successfully.Value : {0}, Name : {1}", pickupListValue.ItemId, pickupListValue.ItemName), null);
                }

                // The list-level caches are cleared under the value's own TenantCode. The
                // single-value entry is cleared under the id the DAL just returned.
                PickupListCacheService.RemoveAllPickupListValuesFromCache(pickupListValue.PickupListId, pickupListValue.TenantCode);
                PickupListCacheService.RemovePickupListValuesFromCache(pickupListValue.PickupListId, pickupListValue.TenantCode);
                PickupListCacheService.RemovePickupListValueFromCache(pickuplistValueId, pickupListValue.PickupListId);

                return pickuplistValueId;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while inserting Pickup list values detail. Value : {0}, Name : {1}", pickupListValue.ItemId, pickupListValue.ItemName), ex);
            }
        }


        /// <summary>
        /// Adds the pickup list value.
        /// </summary>
        /// <param name="lstPickupListValues">The LST pickup list values.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public bool AddPickupListValue(List<PickupListValue> lstPickupListValues)
        {
            // This batch form performs no per-item field guards and no duplicate value or name
            // checks. Callers must filter their input first, as CopyPickupListAndValues does by
            // ItemName.
            Guard.NullOrEmptyEnumerable<PickupListValue>("lstPickupListValues", lstPickupListValues);
            CheckAccess(PrivilegeConstants.AddPickupListValue, "Permission to add pickup value is denied.");

            // Every failure path throws, so when the method returns at all, it returns true.
            bool success = false;
        
            // The values are grouped by the pair of list id and tenant code, and keyed by list id
            // alone. Example: three values for L1/T1 and two for L2/T1 give {L1: T1, L2: T1}. A
            // batch that holds one list under two tenant codes makes ToDictionary throw
            // ArgumentException before any insert.
            Dictionary<string, string> groupedKeys = lstPickupListValues.GroupBy(c => new { c.PickupListId, c.TenantCode }).ToDictionary(c => c.Key.PickupListId, c => c.Key.TenantCode);

            try
            {
                TransactionOptions option = new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };

                // This uses Required with ReadCommitted isolation, so it joins the scope of
                // CopyAllPickupListsFromParent when called from there.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
                {
                    IPickupListDAL pickuplistDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                    foreach (PickupListValue pickupListValue in lstPickupListValues)
                    {
                        string pickuplistValueId = pickuplistDAL.AddPickUpListValue(pickupListValue);

                        if (string.IsNullOrEmpty(pickuplistValueId))
                        {
                            // ArgumentException is not caught here. The scope is disposed without
                            // Complete, so the inserts already made in this batch are rolled back.
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pickup list values are not inserted successfully.Value : {0}, Name : {1}", pickupListValue.ItemId, pickupListValue.ItemName));
                        }
                        // The single-value cache is cleared per row as each value is inserted. The
                        // list-level caches are cleared once per group afterwards.
                        PickupListCacheService.RemovePickupListValueFromCache(pickuplistValueId, pickupListValue.PickupListId);
                    }

                    if ( groupedKeys != null && groupedKeys.Count > 0)
                    {
                        foreach (var groupedKey in groupedKeys)
                        {
                            // Clears both list-level caches once for each distinct list id and
                            // tenant code pair gathered before the loop.
                            PickupListCacheService.RemoveAllPickupListValuesFromCache(groupedKey.Key, groupedKey.Value);
                            PickupListCacheService.RemovePickupListValuesFromCache(groupedKey.Key, groupedKey.Value);
                        }
                    }
                    // Complete is called only after all rows are inserted and all caches cleared.
                    // An ambient outer scope still decides the final commit.
                    scope.Complete();
                    success = true;
                }
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while inserting Pickup list values details.", ex);
            }
            return success;
        }

        /// <summary>
        /// Updates the pickup list value.
        /// </summary>
        /// <param name="pickupListValue">The pickup list value.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public string UpdatePickupListValue(PickupListValue pickupListValue)
        {
            // Update requires the record Id as well as the same fields that add checks.
            Guard.Null("pickupListValue", pickupListValue);
            Guard.NullOrEmpty("pickupListValue.Id", pickupListValue.Id, true);
            Guard.NullOrEmpty("pickupListValue.ItemId", pickupListValue.ItemId, true);
            Guard.NullOrEmpty("pickupListValue.ItemName", pickupListValue.ItemName, true);
            Guard.NullOrEmpty("pickupListValue.PickupListId", pickupListValue.PickupListId, true);
            CheckAccess(PrivilegeConstants.UpdatePickupListValue, "Permission to update pickup values is denied.");


            try
            {
                IPickupListDAL pickuplistDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                // duplicate check
                if (pickuplistDAL.CheckPickupListValueDuplicateValue(pickupListValue))
                {
                    // Both duplicate checks run against the DAL with the changed record, in the
                    // same order as in add: the value first, then the name.
                    throw new PickupListValueDuplicateValueException(string.Format(CultureInfo.InvariantCulture, "Value already exists. Value : {0}", pickupListValue.ItemId));
                }

                // duplicate check
                if (pickuplistDAL.CheckPickupListValueDuplicateName(pickupListValue))
                {
                    throw new PickupListValueDuplicateNameException(string.Format(CultureInfo.InvariantCulture, "Name already exists. Name : {0}", pickupListValue.Description));
                }

                // The DAL returns the updated record's id, and an empty id is treated as a failed
                // update.
                string pickuplistValueId = pickuplistDAL.UpdatePickupListValue(pickupListValue);

                if (string.IsNullOrEmpty(pickuplistValueId))
                {
                    throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Pickup list value details not updated successfully.Value : {0}, Name : {1}", pickupListValue.ItemId, pickupListValue.ItemName), null);
                }

                // The cache clearing matches AddPickupListValue: the list-level caches under the
                // record's TenantCode, and the single entry under the returned id.
                PickupListCacheService.RemoveAllPickupListValuesFromCache(pickupListValue.PickupListId, pickupListValue.TenantCode);
                PickupListCacheService.RemovePickupListValuesFromCache(pickupListValue.PickupListId, pickupListValue.TenantCode);
                PickupListCacheService.RemovePickupListValueFromCache(pickuplistValueId, pickupListValue.PickupListId);
                

                return pickuplistValueId;

            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while updating Pickup list value details.Value : {0}, Name : {1}", pickupListValue.ItemId, pickupListValue.ItemName), ex);
            }
        }

        /// <summary>
        /// Deactivates the pickup list value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <exception cref="PickupListException"></exception>
        public void DeactivatePickupListValue(string pickupListValueId, string pickupListId, string tenantCode)
        {
            // tenantCode is not validated. It is used only to address the list-level caches, and
            // the DAL call does not receive it.
            Guard.NullOrEmpty("pickupListId", pickupListId);
            Guard.NullOrEmpty("pickupListValueId", pickupListValueId);
            CheckAccess(PrivilegeConstants.DeletePickupListValue, "Permission to access delete pickup values list is denied.");

            try
            {
                // The DAL call deactivates by value id and list id. The three caches are cleared
                // only after it succeeds.
                DALImplementationFactory.GetDALImplementation<IPickupListDAL>().DeactivatePickupListValue(pickupListValueId, pickupListId);
                PickupListCacheService.RemovePickupListValueFromCache(pickupListValueId, pickupListId);
                PickupListCacheService.RemovePickupListValuesFromCache(pickupListId, tenantCode);
                PickupListCacheService.RemoveAllPickupListValuesFromCache(pickupListId, tenantCode);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting Pickup list value details.Pickup List Identifier: {0} ,Pickup List Value Identifier : {1}", pickupListId, pickupListValueId), ex);
            }
        }

        /// <summary>
        /// Deactivates the pick up list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <exception cref="PickupListException"></exception>
        public void DeactivatePickupListValues(string pickupListId, string tenantId)
        {
            Guard.NullOrEmpty("pickupListId", pickupListId);
            CheckAccess(PrivilegeConstants.DeletePickupListValue, "Permission to access delete pickup values list is denied.");

            try
            {
                // Every value of the list is deactivated by list id alone. Only the two list-level
                // caches under tenantId are cleared.
                DALImplementationFactory.GetDALImplementation<IPickupListDAL>().DeactivatePickupListValues(pickupListId);
                PickupListCacheService.RemovePickupListValuesFromCache(pickupListId, tenantId);
                PickupListCacheService.RemoveAllPickupListValuesFromCache(pickupListId, tenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting Pickup list value details.Pickup List Identifier: {0}", pickupListId), ex);
            }
        }

        /// <summary>
        /// Gets the relationship meta data.
        /// </summary>
        /// <param name="filterPickupListId">The filter pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<RelationshipMetaData> GetRelationshipMetaData(string filterPickupListId, string tenantId, Relation relation, string pickupListId)
        {
            Guard.NullOrEmpty("filterPickupListId", filterPickupListId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // The relationship read uses the resolved tenant, while the error message reports
                // the tenant id the caller passed in.
                string parentTenatCode = GetParentTenantId(tenantId);
                // pickupListId is not guarded and is passed to the DAL as given, together with the
                // filter id and the Relation value.
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetRelationshipMetaData(filterPickupListId, parentTenatCode, relation, pickupListId);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting relationship details. Filter Pickup List Identifier : {0}, Tenant Identifier : {1}, Relation : {2}", filterPickupListId, tenantId, relation), ex);
            }
        }

        /// <summary>
        /// Gets the relationship meta data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<RelationshipMetaData> GetRelationshipMetaData(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Resolves the applicable tenant first. GetOwnRelationshipMetaData makes the same
                // DAL call but with tenantId unchanged.
                string parentTenatCode = GetParentTenantId(tenantId);
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetRelationshipMetaData(parentTenatCode);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting relationship details. Tenant Identifier : {0}", tenantId), ex);
            }
        }

        /// <summary>
        /// Gets the own relationship meta data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public List<RelationshipMetaData> GetOwnRelationshipMetaData(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // CopyRelationships calls this once for the parent id and once for the child id,
                // and gets each tenant's own rows.
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetRelationshipMetaData(tenantId);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting own relationship details. Tenant Identifier : {0}", tenantId), ex);
            }
        }

        /// <summary>
        /// Gets the relationship meta data details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="sourceId">The source id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public RelationshipMetaData GetRelationshipMetaDataDetails(string tenantId, string sourceId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("sourceId", sourceId);

            try
            {
                // Uses tenantId as given, without parent resolution, and looks up by source id
                // through a two-argument DAL overload.
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetRelationshipMetaData(tenantId, sourceId);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting relationship details. Tenant Identifier : {0}", tenantId), ex);
            }
        }

        /// <summary>
        /// Gets the parent pickup list value details.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupListValue GetParentPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId)
        {
            Guard.NullOrEmpty("pickupListValueId", pickupListValueId);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("pickupListId", pickupListId);

            try
            {
                string parentTenatCode = GetParentTenantId(tenantId);
                // Shares the single-value cache with GetPickupListValue, so an entry cached by
                // either method is returned by both for the same value id and list id.
                PickupListValue pickupListValue = PickupListCacheService.GetPickupListValueFromCache(pickupListValueId, pickupListId);

                if (pickupListValue == null)
                {
                    // On a miss, the parent-specific DAL call runs with the resolved tenant code.
                    // Its result is cached with no tenant in the key.
                    pickupListValue = DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetParentPickupListValueDetails(pickupListId, pickupListValueId, parentTenatCode);
                    PickupListCacheService.AddPickupListValueToCache(pickupListValue, pickupListValueId, pickupListId);
                }
                return pickupListValue;
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting parent pickup list value details. Pickup List Identifier : {0}, Pickup List Value Identifier : {1},Tenant Identifier : {2}", pickupListId, pickupListValueId, tenantId), ex);
            }
        }

        /// <summary>
        /// Gets the child pickup list value details.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupListValue GetChildPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId)
        {
            Guard.NullOrEmpty("pickupListValueId", pickupListValueId);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("pickupListId", pickupListId);

            try
            {
                // Resolves the tenant, then goes straight to the DAL with no caching, unlike the
                // parent counterpart.
                string parentTenatCode = GetParentTenantId(tenantId);
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetChildPickupListValueDetails(pickupListId, pickupListValueId, parentTenatCode);
            }
            catch(DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting child pickup list value details. Pickup List Identifier : {0}, Pickup List Value Identifier : {1},Tenant Identifier : {2}", pickupListId, pickupListValueId, tenantId), ex);
            }
        }

        /// <summary>
        /// Filters the parent pickup list.
        /// </summary>
        /// <param name="childPickupListId">The child pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupListValue FilterParentPickupList(string childPickupListId, string tenantId, PickupListFilter filter)
        {
            // childPickupListId is not validated here and is passed to the DAL as given; the
            // filter's two ids are required.
            Guard.Null("filter", filter);
            Guard.NullOrEmpty("filter.PickupListId", filter.PickupListId, true);
            Guard.NullOrEmpty("filter.PickupListValueId", filter.PickupListValueId, true);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // The filter lookup runs against the resolved tenant.
                string parentTenatCode = GetParentTenantId(tenantId);
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().FilterParentPickupList(childPickupListId, parentTenatCode, filter);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting Parent Pickup list value details. Child Pickup List Identifier : {0}, Parent Pickup List Identifier : {1}, Parent Pickup List Value Identifier : {2},Tenant Identifier : {3}", childPickupListId, filter.PickupListId, filter.PickupListValueId, tenantId), ex);
            }
        }

        /// <summary>
        /// Filters the child pickup list.
        /// </summary>
        /// <param name="parentPickupListId">The parent pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public PickupListValue FilterChildPickupList(string parentPickupListId, string tenantId, PickupListFilter filter)
        {
            Guard.Null("filter", filter);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("parentPickupListId", parentPickupListId);
            Guard.NullOrEmpty("filter.PickupListId", filter.PickupListId, true);
            Guard.NullOrEmpty("filter.PickupListValueId", filter.PickupListValueId, true);

            try
            {
                // Mirrors FilterParentPickupList, except that the parent list id is also required.
                string parentTenatCode = GetParentTenantId(tenantId);
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().FilterChildPickupList(parentPickupListId, parentTenatCode, filter);
            }
            catch (DbException ex)
            {
                throw new PickupListException(string.Format(CultureInfo.InvariantCulture, "Exception while getting child Pickup list value details. Parent Pickup List Identifier : {0}, Child Pickup List Identifier : {1}, Child Pickup List Value Identifier : {2},Tenant Identifier : {3}", parentPickupListId, filter.PickupListId, filter.PickupListValueId, tenantId), ex);
            }
        }

        /// <summary>
        /// Adds the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMapping">The pickup list value mapping.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public string AddPickupListValueMapping(PickupListValueMapping pickupListValueMapping)
        {
            Guard.Null("pickupListValueMapping", pickupListValueMapping);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.SourceValueId, true);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.TargetValueId, true);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.RelationshipMetaDataId, true);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.TenantId, true);

            try
            {
                // The mapping is passed as a whole after the field guards. No privilege check or
                // duplicate check happens at this level, and the DAL's returned id is passed
                // through.
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().AddPickupListValueMapping(pickupListValueMapping);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while inserting Pickup list value mapping details.", ex);
            }
        }

        /// <summary>
        /// Updates the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMapping">The pickup list value mapping.</param>
        /// <exception cref="PickupListException"></exception>
        public void UpdatePickupListValueMapping(PickupListValueMapping pickupListValueMapping)
        {
            // Uses the same guards as add; the update itself is a single DAL call with no return
            // value.
            Guard.Null("pickupListValueMapping", pickupListValueMapping);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.SourceValueId, true);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.TargetValueId, true);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.RelationshipMetaDataId, true);
            Guard.NullOrEmpty("pickupListValueMapping", pickupListValueMapping.TenantId, true);

            try
            {
                DALImplementationFactory.GetDALImplementation<IPickupListDAL>().UpdatePickupListValueMapping(pickupListValueMapping);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while updating Pickup list value mapping details.", ex);
            }
        }

        /// <summary>
        /// Saves the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMappingList">The pickup list value mapping list.</param>
        /// <exception cref="PickupListException"></exception>
        public void SavePickupListValueMapping(List<PickupListValueMapping> pickupListValueMappingList)
        {
            // The whole list goes to the DAL in one call, after only a null-or-empty check on the
            // collection.
            Guard.NullOrEmptyEnumerable<PickupListValueMapping>("pickupListValueMappingList", pickupListValueMappingList);

            try
            {
                DALImplementationFactory.GetDALImplementation<IPickupListDAL>().SavePickupListValueMapping(pickupListValueMappingList);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while saving Pickup list value mapping details.", ex);
            }
        }

        /// <summary>
        /// Adds the relationship meta data.
        /// </summary>
        /// <param name="relationshipMetaData">The relationship meta data.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public string AddRelationshipMetaData(RelationshipMetaData relationshipMetaData)
        {
            Guard.Null("relationshipMetaData", relationshipMetaData);
            Guard.NullOrEmpty("relationshipMetaData.TenantId", relationshipMetaData.TenantId, true);
            Guard.NullOrEmpty("relationshipMetaData.SourceId", relationshipMetaData.SourceId, true);
            Guard.NullOrEmpty("relationshipMetaData.TargetId", relationshipMetaData.TargetId, true);
            Guard.NullOrEmpty("relationshipMetaData.TargetType", relationshipMetaData.TargetType, true);
            Guard.NullOrEmpty("relationshipMetaData.RelationType", relationshipMetaData.RelationType, true);
            
            try
            {
                IPickupListDAL pickupListDAL = DALImplementationFactory.GetDALImplementation<IPickupListDAL>();

                // Checked before insert. The exception it throws is not a DbException, so it
                // escapes the catch below. CopyRelationships depends on that to skip existing
                // relationships.
                if (pickupListDAL.CheckDuplicateRelationshipMetaData(relationshipMetaData))
                {
                    throw new DuplicateRelationshipMetaDataException("Relationship mete data details already available.");
                }
                // Returns the id the DAL assigns to the new relationship record.
                return pickupListDAL.AddRelationshipMetaData(relationshipMetaData);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while adding relationship meta data details.", ex);
            }
        }

        /// <summary>
        /// Updates the relationship meta data.
        /// </summary>
        /// <param name="relationshipMetaData">The relationship meta data.</param>
        /// <exception cref="PickupListException"></exception>
        public void UpdateRelationshipMetaData(RelationshipMetaData relationshipMetaData)
        {
            Guard.Null("relationshipMetaData", relationshipMetaData);
            // Only the Id is required. The remaining fields reach the DAL unchecked, and there is
            // no duplicate check as there is on add.
            Guard.NullOrEmpty("relationshipMetaData.Id", relationshipMetaData.Id, true);

            try
            {
                DALImplementationFactory.GetDALImplementation<IPickupListDAL>().UpdateRelationshipMetaData(relationshipMetaData);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while updating relationship meta data details.", ex);
            }
        }

        /// <summary>
        /// Soft delete for relationship meta data.
        /// </summary>
        /// <param name="relationshipMetaDataId">The relationship meta data id.</param>
        /// <exception cref="PickupListException"></exception>
        public void SoftDeleteRelationshipMetaData(string relationshipMetaDataId)
        {
            // A single DAL call by id; the method name marks this as a soft delete, not a physical
            // removal.
            Guard.NullOrEmpty("relationshipMetaDataId", relationshipMetaDataId);

            try
            {
                DALImplementationFactory.GetDALImplementation<IPickupListDAL>().SoftDeleteRelationshipMetaData(relationshipMetaDataId);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while deactivating relationship meta data details.", ex);
            }
        }

        /// <summary>
        /// Gets the relationship meta data details.
        /// </summary>
        /// <param name="relationshipMetaDataId">The relationship meta data id.</param>
        /// <returns></returns>
        /// <exception cref="PickupListException"></exception>
        public RelationshipMetaData GetRelationshipMetaDataDetails(string relationshipMetaDataId)
        {
            Guard.NullOrEmpty("relationshipMetaDataId", relationshipMetaDataId);

            try
            {
                // Looks up by relationship record id, unlike the two-argument overload, which
                // looks up by tenant and source id.
                return DALImplementationFactory.GetDALImplementation<IPickupListDAL>().GetRelationshipMetaDataDetails(relationshipMetaDataId);
            }
            catch (DbException ex)
            {
                throw new PickupListException("Exception while getting relationship meta data details.", ex);
            }
        }
    }
}
