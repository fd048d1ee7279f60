using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using System.Data.Common;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Service implementation to get user permission details.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class UserEntityPermissionService : IUserEntityPermissionService
    {
        /// <summary>
        /// Function to get ReferenceId List (based on operation) by user and entity.
        /// </summary>
        /// <param name="userId">UserId for which the permission to be checked and returns the ReferenceIds</param>
        /// <param name="entityId">EntityId for which the permission to be checked</param>
        /// <param name="operation">Operation for which the permission to be checked</param>
        /// <returns>ReferenceId of All assigned objects for a user for the given entity.</returns>
        public string[] GetReferenceIdByEntity(string userId, string entityId, EntityOperation operation)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("entityId", entityId);
            try
            {
                // The user's roles are resolved here so the data layer can match grants made to
                // the user or to any of the user's roles.
                var roleService = (IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService));
                string[] roles = roleService.GetUserRoles(userId);
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetReferenceIdByEntity(userId, roles, entityId, operation);
            }
            catch (DbException exp)
            {
                // Only DbException is wrapped. Other exceptions from the role service or the data
                // layer reach the caller unchanged.
                throw new UserEntityPermissionException("Exception while getting ReferenceId By Entity.", exp);
            }
        }

        /// <summary>
        /// Function to get ReferenceId List (based on operation) by user and entities.
        /// </summary>
        /// <param name="userId">UserId for which the permission to be checked and returns the ReferenceIds</param>
        /// <param name="entityIds">EntityId for which the permission to be checked</param>
        /// <param name="operation">Operation for which the permission to be checked</param>
        /// <returns>ReferenceId of All assigned objects for a user for the given entity.</returns>
        public Dictionary<string, string[]> GetReferenceIdByEntities(string userId, string[] entityIds, EntityOperation operation)
        {
            Guard.NullOrEmpty("userId", userId);
            // At least one entity id is needed. The data layer returns the reference ids grouped
            // by entity in a dictionary.
            Guard.NullOrEmptyEnumerable("entityIds", entityIds);
            try
            {
                // Roles are looked up once and used for every entity in the batch.
                var roleService = (IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService));
                string[] roles = roleService.GetUserRoles(userId);
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetReferenceIdByEntities(userId, roles, entityIds, operation);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting ReferenceId By Entities.", exp);
            }
        }

        /// <summary>
        /// Function to get ReferenceId List (based on operations) by user and entity.
        /// </summary>
        /// <param name="userId">UserId for which the permission to be checked and returns the ReferenceIds</param>
        /// <param name="entityId">EntityId for which the permission to be checked</param>
        /// <param name="operation">Operations for which the permission to be checked</param>
        /// <returns>ReferenceId of All assigned objects for a user for the given entity.</returns>
        public Dictionary<string, string[]> GetReferenceIdByOperations(string userId, string entityId,
                                                                       EntityOperation[] operation)
        {
            Guard.NullOrEmpty("userId", userId);
            // The operation array is not checked here and goes to the data layer as it is.
            Guard.NullOrEmpty("entityId", entityId);
            try
            {
                // Roles are looked up once and used for every operation in the array.
                var roleService = (IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService));
                string[] roles = roleService.GetUserRoles(userId);
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetReferenceIdByOperations(userId, roles, entityId, operation);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting ReferenceId By Operations.", exp);
            }
        }

        /// <summary>
        /// Function to get ReferenceId List by fieldId and EntityOperation.
        /// </summary>
        /// <param name="userId">UserId for which the permission to be checked and returns the ReferenceIds.</param>
        /// <param name="fieldId">FieldId for which the permission to be checked.</param>
        /// <param name="operation">Operation for which the permission to be checked.</param>
        /// <returns>ReferenceId List of All assigned fields to user based on the EntityOperation.</returns>
        public string[] GetReferenceIdByField(string userId, string fieldId, EntityOperation operation)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("fieldId", fieldId);
            // The enum value is passed to Guard.Null. operation is then sent to the data layer as
            // given.
            Guard.Null("operation", operation);
            try
            {
                // Field lookups pass only the userId; no roles are resolved for fields.
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetReferenceIdByField(userId, fieldId, operation);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting ReferenceId By Field.", exp);
            }
        }

        /// <summary>
        /// Function to get ReferenceId List by fieldIds and EntityOperation.
        /// </summary>
        /// <param name="userId">UserId for which the permission to be checked and returns the ReferenceIds.</param>
        /// <param name="fieldIds">FieldIds for which the permission to be checked.</param>
        /// <param name="operation">Operation for which the permission to be checked.</param>
        /// <returns>ReferenceId List of All assigned fields to user based on the EntityOperation.</returns>
        public Dictionary<string, string[]> GetReferenceIdByFields(string userId, string[] fieldIds, EntityOperation operation)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("fieldIds", fieldIds);
            // Every field id in the array shares the same operation.
            Guard.Null("operation", operation);
            try
            {
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetReferenceIdByFields(userId, fieldIds, operation);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting ReferenceId By Fields.", exp);
            }
        }

        /// <summary>
        /// Function to get reference id for other privilege
        /// </summary>
        /// <param name="userId">user id</param>
        /// <param name="entityId">entity id</param>
        /// <returns>ReferenceId</returns>
        public string[] GetReferenceIdByPrivilege(string userId, string entityId, string privilege)
        {
            // Only the privilege is required. entityId is not checked and goes to the data layer
            // as it is.
            Guard.NullOrEmpty("privilege", privilege);
            try
            {
                // userId is optional here. Without a user, roles stays null and the lookup is made
                // by entity and privilege alone.
                string[] roles = null;
                if (!string.IsNullOrEmpty(userId))
                {
                    var roleService = (IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService));
                    roles = roleService.GetUserRoles(userId);
                }
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetReferenceIdByPrivilege(userId, roles, entityId, privilege);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting Reference Id by privilege.", exp);
            }
        }

        /// <summary>
        /// Function to get reference id for other privileges
        /// </summary>
        public Dictionary<string, string[]> GetReferenceIdByPrivileges(string userId, string entityId, string[] privileges)
        {
            // At least one privilege is required. userId and entityId may be empty.
            Guard.NullOrEmptyEnumerable("privileges", privileges);
            try
            {
                // As in the single-privilege overload, a missing userId leaves roles null and
                // skips the role service.
                string[] roles = null;
                if (!string.IsNullOrEmpty(userId))
                {
                    var roleService = (IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService));
                    roles = roleService.GetUserRoles(userId);
                }
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetReferenceIdByPrivileges(userId, roles, entityId, privileges);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting Reference Id by privilege.", exp);
            }
        }

        /// <summary>
        /// Function to delete the userEntityPermission details.
        /// </summary>
        /// <param name="id">Id for which the userEntityPermission to be deleted. Id is the primay key of userEntityPermission.</param>
        public void DeleteUserEntityPermission(string id)
        {
            // The id is the grant's primary key. Only the grant row is removed by this call; other
            // privileges are not deleted here.
            Guard.NullOrEmpty("id", id);
            try
            {
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                dal.Delete(id);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while delete the userEntityPermission details by Id.", exp);
            }
        }

        /// <summary>
        /// Function to update the userEntityPermission details.
        /// </summary>
        /// <param name="userEntityPermission">UserEntityPermission.</param>
        public void UpdateUserEntityPermission(UserEntityPermission userEntityPermission)
        {
            Guard.Null("userEntityPermission", userEntityPermission);
            // The trailing true is passed to Guard for these members; EntityId and TenantId must
            // be non-empty before an update.
            Guard.NullOrEmpty("EntityId", userEntityPermission.EntityId, true);
            Guard.NullOrEmpty("TenantId", userEntityPermission.TenantId, true);
            // A grant belongs to either a user or a role, never both. This check still lets both
            // be empty.
            if (!string.IsNullOrEmpty(userEntityPermission.UserId) && !string.IsNullOrEmpty(userEntityPermission.RoleId))
            {
                throw new UserEntityPermissionException("UserId and RoleId both has value. Should have any one from this.", null);
            }
            try
            {
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                dal.Update(userEntityPermission);
                // Other privileges are rewritten only when the list has items. An empty or null
                // list leaves the stored privileges as they were instead of clearing them.
                if (!string.IsNullOrEmpty(userEntityPermission.Id) && userEntityPermission.UserEntityOtherPrivileges != null && userEntityPermission.UserEntityOtherPrivileges.Count > 0)
                {
                    SaveUserEntityOtherPrivileges(userEntityPermission);
                }
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while updating UserEntityPermission", exp);
            }
        }

        /// <summary>
        /// Function to add the userEntityPermission details.
        /// </summary>
        /// <param name="userEntityPermission">userEntityPermission to be added.</param>
        public string AddUserEntityPermission(UserEntityPermission userEntityPermission)
        {
            Guard.Null("userEntityPermission", userEntityPermission);
            // Add checks TenantId but not EntityId, unlike Update.
            Guard.NullOrEmpty("TenantId", userEntityPermission.TenantId, true);
            if (!string.IsNullOrEmpty(userEntityPermission.UserId) && !string.IsNullOrEmpty(userEntityPermission.RoleId))
            {
                throw new UserEntityPermissionException("UserId and RoleId both has value. Should have any one from this.", null);
            }
            try
            {
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                // Create returns the new key, which is written back onto the object so the
                // privilege save below and the caller both use it.
                userEntityPermission.Id = dal.Create(userEntityPermission);
                // An empty key from Create is treated as a failed insert. The exception is thrown
                // before any other privileges are saved.
                if (string.IsNullOrEmpty(userEntityPermission.Id))
                {
                    throw new UserEntityPermissionException("UserEntityPermission is not inserted successfully", null);
                }
                if (!string.IsNullOrEmpty(userEntityPermission.Id) && userEntityPermission.UserEntityOtherPrivileges != null && userEntityPermission.UserEntityOtherPrivileges.Count > 0)
                {
                    SaveUserEntityOtherPrivileges(userEntityPermission);
                }
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while inserting UserEntityPermission", exp);
            }

            return userEntityPermission.Id;
        }

        /// <summary>
        ///  Function to get the userEntityPermission details by tenant id.
        /// </summary>
        /// <param name="tenantId">TenantId for that userEntityPermission to be returned.</param>
        /// <returns>UserEntityPermission IList which has the given tenantId.</returns>
        public Dictionary<string, UserEntityPermission> GetUserEntityPermissionsByTenantId(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                // Only TenantId is set, so every grant in the tenant is returned, keyed by grant
                // id. No other privileges are loaded here, unlike
                // SearchUserEntityPermissionDetails.
                var userEntityPermissionSearchCondition = new UserEntityPermissionSearchCondition();
                userEntityPermissionSearchCondition.TenantId = tenantId;
                return dal.Search(userEntityPermissionSearchCondition);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting UserEntityPermission details.", exp);
            }
        }

        /// <summary>
        /// Function to get the userEntityPermission details by searching.
        /// </summary>
        /// <param name="userEntityPermissionSearchCondition">userEntityPermissionSearchCondition.</param>
        /// <returns>UserEntityPermission IList which has the given info.</returns>
        public Dictionary<string, UserEntityPermission> SearchUserEntityPermissionDetails(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition)
        {
            // The search condition is used without a null check, so a null argument fails at this
            // line.
            if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.RoleId))
            {
                if (userEntityPermissionSearchCondition.RoleIds == null)
                {
                    userEntityPermissionSearchCondition.RoleIds = new List<string>();
                }
                if (!userEntityPermissionSearchCondition.RoleIds.Contains(userEntityPermissionSearchCondition.RoleId))
                {
                    userEntityPermissionSearchCondition.RoleIds.Add(userEntityPermissionSearchCondition.RoleId);
                }

                // The single RoleId is folded into RoleIds, skipping it if already listed, and
                // then cleared so the search filters on the list alone. This changes the caller's
                // search condition object.
                userEntityPermissionSearchCondition.RoleId = string.Empty;
            }

            try
            {
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                Dictionary<string, UserEntityPermission> permissions = dal.Search(userEntityPermissionSearchCondition);
                // A null or empty search result is returned as it is, without the privilege
                // lookup.
                if (permissions != null && permissions.Count > 0)
                {
                    // Other privileges are loaded in one batch for every permission key found.
                    // Keys the batch returns that are not in the result are ignored. A permission
                    // with no entry in the batch keeps whatever UserEntityOtherPrivileges it
                    // already had.
                    Dictionary<string, UserEntityOtherPrivilege[]> privileges = dal.GetUserEntityOtherPrivileges(permissions.Keys.ToArray());
                    if (privileges != null)
                    {
                        foreach (KeyValuePair<string, UserEntityOtherPrivilege[]> privilege in privileges)
                        {
                            if (permissions.ContainsKey(privilege.Key))
                            {
                                permissions[privilege.Key].UserEntityOtherPrivileges = privilege.Value.ToList();
                            }
                        }
                    }
                }
                return permissions;
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting UserEntityPermission details.", exp);
            }
        }

        /// <summary>
        /// Function to get the userEntityPermission count by searching.
        /// </summary>
        /// <param name="userEntityPermissionSearchCondition">userEntityPermissionSearchCondition.</param>
        /// <returns>UserEntityPermission Count which has the given info.</returns>
        public int SearchUserEntityPermissionDetailsCount(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition)
        {
            // The count is taken by the data layer straight from the given condition. RoleId is
            // not folded into RoleIds here as it is in the search.
            try
            {
                var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
                return dal.GetUserEntityPermissionCount(userEntityPermissionSearchCondition);
            }
            catch (DbException exp)
            {
                throw new UserEntityPermissionException("Exception while getting UserEntityPermission details.", exp);
            }
        }

        /// <summary>
        /// Save other privileges.
        /// </summary>
        /// <param name="userEntityPermission">User entity permission.</param>
        public void SaveUserEntityOtherPrivileges(UserEntityPermission userEntityPermission)
        {
            Guard.Null("userEntityPermission", userEntityPermission);
            var dal = (IUserEntityPermissionDAL)DALImplementationFactory.GetDALImplementation(typeof(IUserEntityPermissionDAL));
            // Existing other privileges are deleted first and the current list is inserted after,
            // so saving replaces the set rather than adding to it. If the list is null or empty,
            // the permission ends with no other privileges. A DbException here is not wrapped by
            // this method; Add and Update call it inside their own try blocks.
            dal.DeleteUserEntityOtherPrivilege(userEntityPermission.Id);
            if (userEntityPermission.UserEntityOtherPrivileges != null && userEntityPermission.UserEntityOtherPrivileges.Count > 0)
            {
                // Only the Privilege string of each item is stored; any other fields on the items
                // are not passed on.
                var privileges = userEntityPermission.UserEntityOtherPrivileges
                    .Select(privilege => privilege.Privilege)
                    .ToArray();
                dal.InsertUserEntityOtherPrivileges(userEntityPermission.Id, privileges);
            }
        }

        /// <summary>
        /// Saves user entity other privileges.
        /// </summary>
        /// <param name="userEntityPermissionId">Id of the user entity permission.</param>
        /// <param name="privileges">Other privileges.</param>
        public void SaveUserEntityOtherPrivileges(
            string userEntityPermissionId,
            string[] privileges)
        {
            Guard.NullOrEmpty("userEntityPermissionId", userEntityPermissionId);
            Guard.NullOrEmptyEnumerable("privileges", privileges);
            try
            {
                // Resolve is the generic form of the factory lookup used elsewhere in this class.
                var dal = DALImplementationFactory.Resolve<IUserEntityPermissionDAL>();
                // Delete comes before insert so the stored set equals the given array, not a union
                // with earlier privileges.
                dal.DeleteUserEntityOtherPrivilege(userEntityPermissionId);
                dal.InsertUserEntityOtherPrivileges(userEntityPermissionId, privileges);
            }
            catch (DbException ex)
            {
                throw new UserEntityPermissionException("Exception occured while registering the other privielges", ex);
            }
        }

        /// <summary>
        /// Check user entity permission by other privilege.
        /// </summary>
        public bool CheckUserEntityPermissionByOtherPrivilege(string entityId, string userId, string referenceId, string privilege, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("referenceId", referenceId);
            Guard.NullOrEmpty("privilege", privilege);

            var roles = ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService)))
                .GetUserRoles(userId)
                .ToList();

            // Status = true is sent as a filter together with the tenant, entity, user and record.
            var searchCondition = new UserEntityPermissionSearchCondition
            {
                EntityId = entityId,
                UserId = userId,
                RoleIds = roles,
                ReferenceId = referenceId,
                TenantId = tenantId,
                Status = true
            };

            // This overload searches by UserId and the user's RoleIds. Grants that list the
            // privilege for the user or any of the user's roles are counted.
            return SearchUserEntityPermissionDetails(searchCondition)
                .Where(userEntityPermission => 
                    userEntityPermission.Value.UserEntityOtherPrivileges != null 
                    && userEntityPermission.Value.UserEntityOtherPrivileges.Count > 0
                )
                .Any(userEntityPermission =>
                    userEntityPermission.Value.UserEntityOtherPrivileges
                        .Any(ueop => ueop.Privilege == privilege)
                );
        }

        /// <summary>
        /// Check user entity permission by other privileges.
        /// </summary>
        public Dictionary<string, bool> CheckUserEntityPermissionByOtherPrivileges(string entityId, string userId, string referenceId, string[] privileges, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("referenceId", referenceId);
            Guard.NullOrEmptyEnumerable("privileges", privileges);

            // Roles are included so grants made to any of the user's roles count, not only grants
            // made to the user directly.
            var roles = ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService)))
                .GetUserRoles(userId)
                .ToList();

            // The tenantId is not checked and goes to the search as given.
            var searchCondition = new UserEntityPermissionSearchCondition
            {
                EntityId = entityId,
                UserId = userId,
                RoleIds = roles,
                ReferenceId = referenceId,
                TenantId = tenantId,
                Status = true
            };

            // SearchUserEntityPermissionDetails also fills each grant's other privileges, which
            // the loops below read.
            var userEntityPermissions = SearchUserEntityPermissionDetails(searchCondition);
            var returnValue = new Dictionary<string, bool>();

            foreach(var privilege in privileges)
            {
                foreach(KeyValuePair<string, UserEntityPermission> userEntityPermission in userEntityPermissions)
                {
                    if(userEntityPermission.Value.UserEntityOtherPrivileges != null && userEntityPermission.Value.UserEntityOtherPrivileges.Count > 0)
                    {
                        foreach(var ueop in userEntityPermission.Value.UserEntityOtherPrivileges)
                        {
                            // The same privilege can appear on several matching grants. The
                            // ContainsKey check keeps Add from throwing on the second match.
                            if (ueop.Privilege == privilege && !returnValue.ContainsKey(privilege))
                            {
                                returnValue.Add(privilege, true);
                            }
                        }
                    }
                }
                // Each requested privilege gets an entry: true if any matching grant holds it,
                // otherwise false. For example, privileges {"A","B"} with "A" on two grants gives
                // {A:true, B:false}. A privilege repeated in the input is added only once.
                if (!returnValue.ContainsKey(privilege))
                {
                    returnValue.Add(privilege, false);
                }
            }

            return returnValue;
        }
        
        /// <summary>
        /// Check user entity permission by entity operation.
        /// </summary>
        public bool CheckUserEntityPermissionByEntityOperation(string entityId, string userId, string referenceId, EntityOperation entityOperation, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("referenceId", referenceId);

            var roles = ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService)))
                .GetUserRoles(userId)
                .ToList();

            // Roles go in RoleIds, so the search in SearchUserEntityPermissionDetails does not
            // move them from RoleId.
            var searchCondition = new UserEntityPermissionSearchCondition
            {
                EntityId = entityId,
                UserId = userId,
                RoleIds = roles,
                ReferenceId = referenceId,
                TenantId = tenantId,
                Status = true
            };

            // The operation flag is set on the condition so the search can narrow the rows. The
            // loop below still checks the same flag on each result. An operation outside these
            // four cases sets no flag and can only lead to false.
            switch (entityOperation)
            {
                case EntityOperation.Add:
                    searchCondition.AddPermission = true;
                    break;
                case EntityOperation.Read:
                    searchCondition.ViewPermission = true;
                    break;
                case EntityOperation.Update:
                    searchCondition.EditPermission = true;
                    break;
                case EntityOperation.Delete:
                    searchCondition.DeletePermission = true;
                    break;
            }
            // The method returns on the first grant that allows the operation. If no grant allows
            // it, or the search finds nothing, the answer is false.
            foreach (KeyValuePair<string, UserEntityPermission> userEntityPermission in SearchUserEntityPermissionDetails(searchCondition))
            {
                switch (entityOperation)
                {
                    case EntityOperation.Add:
                        if (userEntityPermission.Value.AddPermission == true)
                            return true;
                        break;
                    case EntityOperation.Read:
                        if (userEntityPermission.Value.ViewPermission == true)
                            return true;
                        break;
                    case EntityOperation.Update:
                        if (userEntityPermission.Value.EditPermission == true)
                            return true;
                        break;
                    case EntityOperation.Delete:
                        if (userEntityPermission.Value.DeletePermission == true)
                            return true;
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Check user entity permission by entity operation.
        /// </summary>
        public Dictionary<string, bool> CheckUserEntityPermissionByEntityOperations(string entityId, string userId, string referenceId, EntityOperation[] entityOperations, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("referenceId", referenceId);

            var roles = ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService)))
                .GetUserRoles(userId)
                .ToList();

            // The dictionary is filled in the order of entityOperations.
            var returnValue = new Dictionary<string, bool>();

            var searchCondition = new UserEntityPermissionSearchCondition
            {
                EntityId = entityId,
                UserId = userId,
                RoleIds = roles,
                ReferenceId = referenceId,
                TenantId = tenantId,
                Status = true
            };

            // One search loads all active grants for the user, the user's roles and the record,
            // and every requested operation is answered from that same set.
            var entityPermissions = SearchUserEntityPermissionDetails(searchCondition);

            // Result keys are the fixed names "AddPermission", "ViewPermission", "EditPermission"
            // and "DeletePermission", not the enum values. An operation outside the four cases
            // adds no key.
            foreach (var operation in entityOperations)
            {
                switch (operation)
                {
                    case EntityOperation.Add:
                        returnValue.Add("AddPermission", entityPermissions.Any(uep => uep.Value.AddPermission == true));
                        break;
                    case EntityOperation.Read:
                        returnValue.Add("ViewPermission", entityPermissions.Any(uep => uep.Value.ViewPermission == true));
                        break;
                    case EntityOperation.Update:
                        returnValue.Add("EditPermission", entityPermissions.Any(uep => uep.Value.EditPermission == true));
                        break;
                    case EntityOperation.Delete:
                        returnValue.Add("DeletePermission", entityPermissions.Any(uep => uep.Value.DeletePermission == true));
                        break;
                }                
            }

            return returnValue;
        }

        /// <summary>
        /// Function to delete the user's entity permission.
        /// </summary>
        /// <param name="userId">user id. If null, then for all users.</param>
        /// <param name="tenantId">tenant id</param>
        /// <param name="entityId">Entity Id</param>
        /// <param name="referenceIds">Reference Ids</param>
        public void DeletePermissions(string userId, string tenantId, string entityId, string[] referenceIds)
        {
            // Reference ids only have meaning within an entity, so they need an entityId. An
            // entityId without reference ids is allowed, and so is a call with neither.
            if (string.IsNullOrEmpty(entityId) && referenceIds != null && referenceIds.Length > 0)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} cannot be null or empty!", "entityId"), "entityId");
            }

            try
            {
                var dal = DALImplementationFactory.Resolve<IUserEntityPermissionDAL>();
                dal.DeletePermissions(userId, tenantId, entityId, referenceIds);
            }
            catch (DbException dbExp)
            {
                throw new UserEntityPermissionException("Exception occured while deleting the User Entity Permissions", dbExp);
            }
        }

        /// <summary>
        /// Function to delete the user's entity permission.
        /// </summary>
        /// <param name="userId">user id. If null, then for all users.</param>
        /// <param name="tenantId">tenant id</param>
        /// <param name="entityIds">Entity Ids</param>
        /// <param name="entityReferences">Entity Reference Ids</param>
        public void DeletePermissions(string userId, string tenantId, string[] entityIds, Dictionary<string, List<string>> entityReferences)
        {
            // Same rule for the batch form: entityReferences need at least one entityId. An empty
            // or null entityReferences is passed to the data layer as it is.
            if ((entityIds == null || entityIds.Length < 1) && (entityReferences != null && entityReferences.Count > 0))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} cannot be null or empty!", "entityId"), "entityId");
            }

            try
            {
                var dal = DALImplementationFactory.Resolve<IUserEntityPermissionDAL>();
                dal.DeletePermissions(userId, tenantId, entityIds, entityReferences);
            }
            catch (DbException dbExp)
            {
                throw new UserEntityPermissionException("Exception occured while deleting the User Entity Permissions", dbExp);
            }
        }

        /// <summary>
        /// Function to get the accessible rows of user for an entity.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="entityId">Entity Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>The user's accessible rows for an entity.</returns>
        public Dictionary<string, List<string>> GetPermissionsforUserEntity(string userId, string entityId, string tenantId)
        {
            // All three ids are required, including tenantId, before the data layer is called.
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var dal = DALImplementationFactory.Resolve<IUserEntityPermissionDAL>();
                return dal.GetPermissionsforUserEntity(userId, entityId, tenantId);
            }
            catch (DbException dbExp)
            {
                throw new UserEntityPermissionException("Exception occured while getting the User Entity Permissions", dbExp);
            }
        }

        /// <summary>
        /// Function to get the accessible rows of user for entities.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="entityIds">Entity Ids</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>The user's accessible rows for entities.</returns>
        public Dictionary<string, Dictionary<string, List<string>>> GetPermissionsforUserEntities(string userId, string[] entityIds, string tenantId)
        {
            // No arguments are checked here; whatever is given, null included, is passed to the
            // data layer.
            try
            {
                var dal = DALImplementationFactory.Resolve<IUserEntityPermissionDAL>();
                return dal.GetPermissionsforUserEntities(userId, entityIds, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new UserEntityPermissionException("Exception occured while getting the User Entity Permissions", dbEx);
            }
        }

        /// <summary>
        /// Function to get the accessible rows for all entities.
        /// </summary>
        /// <param name="entityIds">Entity Ids</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="entityReferences">Entity Reference Ids</param>
        /// <returns>The user rows accessible from all entities.</returns>
        public Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> GetUserPermissionsforEntities(string[] entityIds, string tenantId, Dictionary<string, List<string>> entityReferences)
        {
            // entityReferences must hold at least one entry, unlike DeletePermissions, where it is
            // optional.
            Guard.NullOrEmptyEnumerable("entityIds", entityIds);
            Guard.NullOrEmptyEnumerable("entityReferences", entityReferences);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                var dal = DALImplementationFactory.Resolve<IUserEntityPermissionDAL>();
                return dal.GetUserPermissionsforEntities(entityIds, tenantId, entityReferences);
            }
            catch (DbException dbEx)
            {
                throw new UserEntityPermissionException("Exception occured while getting the User Entity Permissions", dbEx);
            }
        }

        /// <summary>
        /// Function to get the user permission count for list of entites.
        /// </summary>
        /// <param name="entityIds">Entity Ids</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>The user permission count for list of entites.</returns>
        public Dictionary<string, Dictionary<string, int>> GetUserEntityPermissionsCount(string[] entityIds, string tenantId)
        {
            // Counts are returned per entity id as inner dictionaries built by the data layer.
            Guard.NullOrEmptyEnumerable("entityIds", entityIds);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                var dal = DALImplementationFactory.Resolve<IUserEntityPermissionDAL>();
                return dal.GetUserEntityPermissionsCount(entityIds, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new UserEntityPermissionException("Exception occured while getting the User Entity Permissions", dbEx);
            }
        }
    }
}
