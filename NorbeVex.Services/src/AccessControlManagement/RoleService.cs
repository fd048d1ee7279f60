/*
 * Manages roles and their assignment to users across tenants. It creates, updates, deactivates and
 * deletes roles, assigns roles to users within tenants, and answers many read queries over roles
 * and user-role links. Many public methods share one shape: check a privilege through the access
 * control service, validate arguments with Guard, resolve an IRoleDAL and call it, and wrap any
 * DbException in a RoleException whose message names the affected id. Writes run inside
 * ReadCommitted TransactionScopes with the Required option, so nested calls join one outer
 * transaction and commit or roll back as a unit. Role reads consult RolesCacheService first and
 * fill it on a miss, while role writes evict the cache entries they affect. Role writes also call
 * optional pre- and post-processor hooks found by fixed names, and user-role writes keep tenant
 * mapping rows in step through the tenant service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.ServiceModel;
using System.ServiceModel.Activation;

using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;

using IsolationLevel = System.Transactions.IsolationLevel;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Allows the WCF service to be hosted whether or not ASP.NET compatibility mode is on. The
    /// class keeps no instance state. Each call resolves its DAL and the services it works with
    /// through DALImplementationFactory or ServiceLocator. The only things shared between calls are
    /// the roles cache and the providers looked up by the two names below.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class RoleService : IRoleService
    {
        /// <summary>
        /// Name passed to ProcessorProviderFactory to find the hook that runs before each role
        /// insert, update, soft delete or permanent delete. When the factory returns null the hook
        /// is skipped. When the hook returns false the operation throws a RoleException inside its
        /// scope, so nothing is committed.
        /// </summary>
        const string _preProcessorName = "RolePreProcessor";
        /// <summary>
        /// Name of the hook that runs after the data change but before the scope completes. A false
        /// result from it therefore also prevents the commit.
        /// </summary>
        const string _postProcessorName = "RolePostProcessor";

        /// <summary>
        /// Check whether the current user has access to the action given by privilege identifier.
        /// </summary>
        /// <param name="privilegeId"></param>
        /// <param name="message"></param>
        private static void CheckAccess(string privilegeId, string message)
        {
            // Check whether the current user's roles have the given privilege.
            if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege(privilegeId))
            {
                // UnauthorizedAccessException is not a DbException, so it passes through the
                // callers' DbException handlers without being wrapped. The access control service
                // is resolved again on every call.
                throw new System.UnauthorizedAccessException(message);
            }
        }

        /// <summary>
        /// Consolidates roles for update.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="updateRoleIdentifiers">The update role identifiers.</param>
        /// <param name="insertRoles">The insert roles.</param>
        private static void ConsolidateRolesForUpdate(string userIdentifier, string[] updateRoleIdentifiers, List<string> insertRoles, IRoleDAL roleDAL)
        {
            // Consolidate roles
            string[] userRoles = roleDAL.GetUserRoles(userIdentifier);
            // Computes additions only. Each requested role the user does not already hold is
            // appended to the caller's list, and nothing is marked for removal. Example: current
            // [A, B] and requested [B, C] gives insertRoles [C]. With no current roles, every
            // requested role is added. A null or empty request adds nothing.
            if (updateRoleIdentifiers != null && updateRoleIdentifiers.Count() > 0)
            {
                if (userRoles != null && userRoles.Count() > 0)
                {
                    foreach (string role in updateRoleIdentifiers)
                    {
                        // Enumerable.Contains uses default string equality, which is ordinal and
                        // case-sensitive, so 'Admin' and 'admin' count as different roles.
                        if (!userRoles.Contains(role))
                            insertRoles.Add(role);
                    }
                }
                else
                    insertRoles.AddRange(updateRoleIdentifiers);
            }
        }

        /// <summary>
        /// Works out a full replacement of the user's roles. On return, insertRoles holds requested
        /// roles the user lacks and deleteRoles holds held roles that were not requested. It seeds
        /// deleteRoles with every current role and strikes out each requested one. Example: current
        /// [A, B] and requested [B, C] gives delete [A] and insert [C]. A null or empty request
        /// with current [A, B] deletes both.
        /// </summary>
        private static void ConsolidateRolesForUpdate(string[] roleIdentifiers, List<string> insertRoles, List<string> deleteRoles, string[] userRoles)
        {
            if (roleIdentifiers != null && roleIdentifiers.Count() > 0)
            {
                if (userRoles != null && userRoles.Count() > 0)
                {
                    deleteRoles.AddRange(userRoles);

                    foreach (string role in roleIdentifiers)
                    {
                        // List.Remove drops only the first match, so a current id that appears
                        // twice leaves one copy in deleteRoles. A requested id repeated in
                        // roleIdentifiers that the user lacks is added to insertRoles twice.
                        if (deleteRoles.Contains(role))
                            deleteRoles.Remove(role);
                        else
                            insertRoles.Add(role);
                    }
                }
                else
                    insertRoles.AddRange(roleIdentifiers);
            }
            else if (userRoles != null && userRoles.Count() > 0)
            {
                deleteRoles.AddRange(userRoles);
            }
        }

        /// <summary>
        /// Adds new role details.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleName">The role name.</param>
        /// <param name="description">The role description.</param>
        /// <returns></returns>
        public string AddRole(string tenantCode, string roleName, string description)
        {
            // Builds a new active role from the plain values and leaves RoleId unset.
            // AddRole(Role) then derives the id from the tenant code and the name.
            var roleDetails = new Role()
            {
                RoleName = roleName,
                Description = description,
                TenantId = tenantCode,
                Status = true
            };

            return AddRole(roleDetails);
        }

        /// <summary>
        /// Adds new role details.
        /// </summary>
        /// <param name="roleDetails">Role details.</param>
        /// <returns></returns>
        public string AddRole(Role roleDetails)
        {
            // The privilege is checked before arguments are validated, so a caller without the
            // privilege gets UnauthorizedAccessException even when passing null input.
            CheckAccess(PrivilegeConstants.AddRole, "You don't have privilege to add new role!");

            Guard.Null("roleDetails", roleDetails);
            Guard.NullOrEmpty("roleDetails.RoleName", roleDetails.RoleName, true);
            Guard.NullOrEmpty("roleDetails.Description", roleDetails.Description, true);

            try
            {
                // Trimming happens before the duplicate check and the id derivation. So '  Sales '
                // and 'Sales' collide in the check and would yield the same id.
                roleDetails.RoleName = roleDetails.RoleName.Trim();
                roleDetails.Description = roleDetails.Description.Trim();

                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                // The duplicate check runs before the transaction opens. It receives RoleId as it
                // stands at this point, which is still null when the call came through one of the
                // string overloads.
                if (roleDAL.CheckDuplicateRoleName(roleDetails.RoleName, roleDetails.TenantId, roleDetails.RoleId))
                {
                    // DataException does not derive from DbException, so this duplicate-name error
                    // reaches the caller as thrown rather than wrapped in RoleException.
                    throw new DataException(string.Format(CultureInfo.InvariantCulture,
                       "Role name already exists - Role Name : {0}.", roleDetails.RoleName));
                }

                TransactionOptions txOpt = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                // Required joins any ambient transaction. When AddRole(tenantCode, roleName,
                // description, serviceIds) calls in here, the insert, both hooks and the service
                // linking commit or roll back together.
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                {
                    IPreProcessorProvider preProc = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);
                    // The pre-processor can veto the insert by returning false. It sees the role
                    // before the id below is derived.
                    if (preProc != null && !preProc.PreProcessorInsert(roleDetails))
                        throw new RoleException("Pre processor inserted not successfully.");

                    // Derives the stored id from the trimmed name with spaces removed. Tenant
                    // role: tenant 'T1' and name 'Sales Admin' give 'T1$SalesAdmin', replacing any
                    // id the caller set. Global role: 'GR$SalesAdmin', unless the caller already
                    // supplied an id starting with 'GR$', which is kept. Only the space character
                    // is removed, so names that differ in case produce different ids.
                    if (string.IsNullOrEmpty(roleDetails.TenantId))
                    {
                        if (string.IsNullOrEmpty(roleDetails.RoleId) || !roleDetails.RoleId.StartsWith("GR$"))
                            roleDetails.RoleId = "GR$" + roleDetails.RoleName.Replace(" ", "");
                    }
                    else
                        roleDetails.RoleId = roleDetails.TenantId + "$" + roleDetails.RoleName.Replace(" ", "");
                    // The value returned by the DAL replaces the derived id. The post-processor
                    // and the caller both receive whatever id the store reports.
                    roleDetails.RoleId = roleDAL.AddRole(roleDetails);
                    // A new role changes the cached list it belongs to. The tenant's list is
                    // evicted for tenant roles and the global list otherwise, so the next list
                    // read reloads from the DAL.
                    if (!string.IsNullOrEmpty(roleDetails.TenantId))
                        RolesCacheService.DeleteTenantRolesFromCache(roleDetails.TenantId);
                    else
                        RolesCacheService.DeleteGlobalRoleDetailsFromCache();

                    IPostProcessorProvider postProc = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    // The post-processor runs after the insert but before Complete. A false result
                    // throws, and the scope is disposed without committing the new row.
                    if (postProc != null && !postProc.PostProcessorInsert(roleDetails.RoleId, roleDetails))
                        throw new RoleException("Post Processor inserted not successfully.");

                    ts.Complete();
                }
                return roleDetails.RoleId;
            }
            catch (DbException dbEx)
            {
                // Only DbException is wrapped here. RoleException, DataException and the argument
                // exceptions from Guard propagate unchanged.
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                "Exception while inserting role details - Role Name : {0}",
                roleDetails.RoleName), dbEx);
            }
        }

        /// <summary>
        /// The Obsolete flag is false, so callers get a compiler warning, not an error. The method
        /// builds the same active role as the three-argument overload and forwards it to
        /// AddRole(Role).
        /// </summary>
        [Obsolete("This method will be removed from next version. Use AddRole with Role Details API.", false)]
        public string AddRole(string tenantCode, string roleName, string description, string roleQualifierQuery)
        {
            var roleDetails = new Role()
            {
                RoleName = roleName,
                Description = description,
                TenantId = tenantCode,
                Status = true
            };

            return AddRole(roleDetails);
        }

        /// <summary>
        /// Forwards to AddRole(Role), so the same privilege check, duplicate check and id
        /// derivation apply.
        /// </summary>
        [Obsolete("This method will be removed from next version. Use AddRole with Role Details API.", false)]
        public string AddRole(Role roleDetails, string roleQualifierQuery)
        {
            return AddRole(roleDetails);
        }

        /// <summary>
        /// Creates a role and links it to license services in one transaction. The AddRole
        /// privilege is enforced by the inner call. The inner scope joins this one, so a failure in
        /// UpdateRoleServices also rolls back the role insert.
        /// </summary>
        public string AddRole(string tenantCode, string roleName, string description, string[] serviceIds)
        {
            try
            {
                TransactionOptions txOpt = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                {
                    string roleId = this.AddRole(tenantCode, roleName, description);
                    // With null or empty serviceIds the role is created without any call to the
                    // license service.
                    if (serviceIds != null && serviceIds.Count() > 0)
                        ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).
                                UpdateRoleServices(roleId, serviceIds);

                    // Complete is called before the return statement, still inside the using
                    // block. Dispose then commits, or, if this scope joined an outer transaction,
                    // leaves the final outcome to that transaction.
                    ts.Complete();
                    return roleId;
                }
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Error while adding new role details - {0}!",
                                        roleName), dbEx);
            }
        }

        public void AddRoles(List<Role> roles)
        {
            // Bulk insert. Unlike AddRole, this method runs no duplicate-name check, trims nothing
            // and calls no processor hooks before handing the list to the DAL.
            CheckAccess(PrivilegeConstants.AddRole, "You don't have privilege to add new role!");

            Guard.NullOrEmptyEnumerable<Role>("roles", roles);

            // Uses the same id rules as AddRole but works on the untrimmed names and changes the
            // caller's Role objects in place. Example: ' Ops' in tenant 'T2' becomes 'T2$Ops'
            // because every space is removed. A global role keeps any id that already starts with
            // 'GR$'.
            foreach (Role role in roles)
            {
                if (string.IsNullOrEmpty(role.TenantId))
                {
                    if (string.IsNullOrEmpty(role.RoleId) || !role.RoleId.StartsWith("GR$"))
                        role.RoleId = "GR$" + role.RoleName.Replace(" ", "");
                }
                else
                    role.RoleId = role.TenantId + "$" + role.RoleName.Replace(" ", "");
            }

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                // No TransactionScope is opened here, so the bulk insert joins an ambient
                // transaction only if the caller already has one.
                roleDAL.AddRoles(roles);
                // Evicts the calling user's tenant list, taken from UserIdentity.TenantID, and the
                // global list. This happens regardless of which tenants the inserted roles carry.
                RolesCacheService.DeleteTenantRolesFromCache(UserIdentity.TenantID);
                RolesCacheService.DeleteGlobalRoleDetailsFromCache();
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Error while adding new role details!", dbEx);
            }
        }

        public string UpdateRole(string roleIdentifier, string roleDescription, string[] serviceIds)
        {
            // Receives the role id returned by the nested UpdateRole. It remains empty only if
            // that call throws, in which case no value is returned.
            string status = string.Empty;

            try
            {
                // The existence check goes through GetRoleDetailsByRoleId, so the ViewRole
                // privilege is needed as well as UpdateRole. An unknown id raises
                // ArgumentException, which is not wrapped, before any transaction opens.
                Role role = GetRoleDetailsByRoleId(roleIdentifier);

                if (role == null)
                    throw new ArgumentException("Given role does not exist!");

                TransactionOptions txOpt = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                {
                    // The nested UpdateRole joins this scope and runs its own privilege check,
                    // duplicate check and list eviction. The single role entry is then also
                    // evicted here, so the next GetRoleDetailsByRoleId reloads the new
                    // description.
                    status = this.UpdateRole(roleIdentifier, roleDescription, string.Empty);
                    RolesCacheService.DeleteRoleFromCache(role.TenantId, roleIdentifier);
                    if (!string.IsNullOrEmpty(role.TenantId))
                        RolesCacheService.DeleteTenantRolesFromCache(role.TenantId);
                    else
                        RolesCacheService.DeleteGlobalRoleDetailsFromCache();

                    ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).
                        UpdateRoleServices(roleIdentifier, serviceIds);

                    ts.Complete();
                }
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Error while updating role details - {0}!",
                                        roleIdentifier), dbEx);
            }

            return status;
        }

        /// <summary>
        /// Updates the role details.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="roleDescription">The role description.</param>
        /// <returns></returns>
        public string UpdateRole(string roleIdentifier, string roleDescription, string qualifierQuery)
        {
            // The name and tenant are copied from the stored role, so only the description
            // changes. If the id is unknown, both are null and the RoleName guard in
            // UpdateRole(Role, string) rejects the call. Keeping the stored TenantId makes the
            // duplicate check and the cache eviction target the role's own tenant.
            Role existingRole = GetRoleDetailsByRoleId(roleIdentifier);
            Role role = new Role()
            {
                RoleId = roleIdentifier,
                RoleName = existingRole != null ? existingRole.RoleName : null,
                TenantId = existingRole != null ? existingRole.TenantId : null,
                Description = roleDescription,
                Status = true
            };

            return UpdateRole(role, qualifierQuery);
        }

        /// <summary>
        /// Updates the role details.
        /// </summary>
        /// <param name="roleDetails">The role details.</param>
        /// <returns></returns>
        public string UpdateRole(Role roleDetails, string qualifierQuery)
        {
            // Requires the UpdateRole privilege. RoleId is required here, unlike in AddRole,
            // because it identifies the row being updated.
            CheckAccess(PrivilegeConstants.UpdateRole, "You don't have privilege to update role!");

            NorbeVex.Library.Guard.Null("roleDetails", roleDetails);
            NorbeVex.Library.Guard.NullOrEmpty("roleDetails.RoleId", roleDetails.RoleId);
            NorbeVex.Library.Guard.NullOrEmpty("roleDetails.RoleName", roleDetails.RoleName, true);
            NorbeVex.Library.Guard.NullOrEmpty("roleDetails.Description", roleDetails.Description, true);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                // Runs before the transaction opens. A clash raises DataException, which escapes
                // the DbException handler unwrapped.
                if (roleDAL.CheckDuplicateRoleName(roleDetails.RoleName, roleDetails.TenantId, roleDetails.RoleId))
                {
                    throw new DataException(string.Format(CultureInfo.InvariantCulture,
                       "Role name already exists - Role Name : {0}.", roleDetails.RoleName));
                }

                TransactionOptions txOpt = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                {
                    IPreProcessorProvider preProc = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);
                    // The pre-processor receives the id together with the new details and can veto
                    // the update by returning false.
                    if (preProc != null && !preProc.PreProcessorUpdate(roleDetails.RoleId, roleDetails))
                        throw new RoleException("Pre processor updated not successfully.");

                    // The string overloads always set Status to true on the object sent here,
                    // together with the stored name and tenant.
                    roleDAL.UpdateRole(roleDetails);

                    // Only the tenant or global list is evicted here. The per-role cache entry is
                    // evicted by the UpdateRole overload that takes serviceIds.
                    if (!string.IsNullOrEmpty(roleDetails.TenantId))
                        RolesCacheService.DeleteTenantRolesFromCache(roleDetails.TenantId);
                    else
                        RolesCacheService.DeleteGlobalRoleDetailsFromCache();

                    IPostProcessorProvider postProc = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    if (postProc != null && !postProc.PostProcessorUpdate(roleDetails.RoleId, roleDetails))
                        throw new RoleException("Post Processor updated not successfully.");

                    ts.Complete();
                }
                // Returns the RoleId supplied in roleDetails.
                return roleDetails.RoleId;
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                    "Exception while update role details - Role Identifier : {0}, Description : {1}",
                                    roleDetails.RoleId, roleDetails.Description), dbEx);
            }
        }

        /// <summary>
        /// This method removes the role details based on the role identifier. The operation of this method deletes the
        /// role from all the mapping tables in which the role is involved and this deletion is permanent and cannot be undone.
        /// </summary>
        /// <param name="roleIdentifier">Role identifier.</param>
        public void PermanentDeleteRole(string tenantCode, string roleIdentifier)
        {
            CheckAccess(PrivilegeConstants.DeleteRole, "You don't have privilege to delete role!");

            // Only the role id is validated. tenantCode may be null or empty and is passed as it
            // is to the DAL and the cache.
            NorbeVex.Library.Guard.NullOrEmpty("roleIdentifier", roleIdentifier);

            try
            {
                // Order inside the scope: veto hook, hard delete, eviction of this role's cache
                // entry, UpdateRoleServices with null, then the post hook. A false from either
                // hook throws before Complete, so the delete and the service call roll back with
                // the scope. The tenant and global lists are not evicted here.
                TransactionOptions txOpt = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                {
                    IPreProcessorProvider preProc = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);
                    // Both hooks receive null details because only the id is known for a delete.
                    if (preProc != null && !preProc.PreProcessorPermanentDelete(roleIdentifier, null))
                        throw new RoleException("Pre processor permanent deleted not successfully.");

                    DALImplementationFactory.Resolve<IRoleDAL>().PermanentDeleteRole(tenantCode, roleIdentifier);
                    RolesCacheService.DeleteRoleFromCache(tenantCode, roleIdentifier);
                    ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).
                                UpdateRoleServices(roleIdentifier, null);

                    IPostProcessorProvider postProc = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    if (postProc != null && !postProc.PostProcessorPermanentDelete(roleIdentifier, null))
                        throw new RoleException("Post Processor permanent deleted not successfully.");

                    ts.Complete();
                }
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                           "Exception while delete role details - Role Identifier : {0} ",
                           roleIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Removes the role details by setting the status to false
        /// </summary>
        /// <param name="tenantCode">Tenant Identifier</param>
        /// <param name="roleIdentifier">The role identifier.</param>
        public void DeleteRole(string tenantCode, string roleIdentifier)
        {
            CheckAccess(PrivilegeConstants.DeleteRole, "You don't have privilege to delete role!");

            NorbeVex.Library.Guard.NullOrEmpty("roleIdentifier", roleIdentifier);

            try
            {
                TransactionOptions txOpt = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                // Same hook and transaction shape as PermanentDeleteRole, but the DAL's DeleteRole
                // is called and UpdateRoleServices is not. The role's cache entry is evicted so
                // the next read sees the changed row.
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                {
                    IPreProcessorProvider preProc = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);
                    if (preProc != null && !preProc.PreProcessorDelete(roleIdentifier, null))
                        throw new RoleException("Pre processor deleted not successfully.");

                    DALImplementationFactory.Resolve<IRoleDAL>().DeleteRole(tenantCode, roleIdentifier);
                    RolesCacheService.DeleteRoleFromCache(tenantCode, roleIdentifier);

                    IPostProcessorProvider postProc = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    if (postProc != null && !postProc.PostProcessorDelete(roleIdentifier, null))
                        throw new RoleException("Post Processor deleted not successfully.");

                    ts.Complete();
                }
            }
            catch (DbException dbEx)
            {

                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                           "Exception while deactivate role details - Role Identifier : {0} ",
                           roleIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Gets the role details for the given role identifier.
        /// </summary>
        public Role GetRoleDetailsByRoleId(string roleId)
        {
            CheckAccess(PrivilegeConstants.ViewRole, "You don't have privilege to view role!");
            NorbeVex.Library.Guard.NullOrEmpty("roleId", roleId);

            try
            {
                // Cache-aside read: the cache is checked first, and on a miss the DAL result is
                // stored and returned. Whatever the DAL returns is passed to AddRoleToCache.
                // UpdateRole and AddUsersToRole treat a null result as a missing role.
                Role role = RolesCacheService.GetRoleForRoleIdFromCache(roleId);

                if (role == null)
                {
                    role = DALImplementationFactory.Resolve<IRoleDAL>().GetRoleDetailsByRoleId(roleId);
                    RolesCacheService.AddRoleToCache(role);    
                }
                
                return role;
            }
            catch (DbException dbEx)
            {

                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching role details - Role Identifier : {0}.",
                                        roleId), dbEx);
            }
        }

        /// <summary>
        /// Gets all default roles
        /// </summary>
        /// <returns></returns>
        public string[] GetAllDefaultRoles()
        {
            try
            {
                // Has no privilege check and no cache. A database failure is wrapped in
                // RoleException.
                return DALImplementationFactory.Resolve<IRoleDAL>().GetAllDefaultRoles();
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception while fetching default roles.", dbEx);
            }
        }

        /// <summary>
        /// Gets active global role details.
        /// </summary>
        /// <returns>The role details</returns>
        public List<Role> GetGlobalRoleDetails()
        {
            CheckAccess(PrivilegeConstants.ViewRole, "You don't have privilege to view role!");
            try
            {
                // Shares the global cache entry with GetAllGlobalRoleDetails. That entry is filled
                // from the DAL's full global list, and the active filter is applied on every read.
                List<Role> roles = RolesCacheService.GetGlobalRoleDetailsFromCache();               
                if (roles == null)
                {
                    roles = DALImplementationFactory.Resolve<IRoleDAL>().GetAllGlobalRoleDetails();
                    RolesCacheService.AddGlobalRolesToCache(roles);
                }
                // Keeps only roles whose Status is true, dropping both null and false. ToList
                // builds a new list, so GetGlobalRolesByTenant can remove entries from the result
                // without altering the cached one.
                return roles.Where(x => x.Status.HasValue && x.Status.Value).ToList();
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception while fetching active global role details.", dbEx);
            }
        }

        /// <summary>
        /// Gets all the global role details
        /// </summary>
        /// <returns>The role details </returns>
        public List<Role> GetAllGlobalRoleDetails()
        {
            CheckAccess(PrivilegeConstants.ViewRole, "You don't have privilege to view role!");
            try
            {
                List<Role> roles = RolesCacheService.GetGlobalRoleDetailsFromCache();
                if (roles == null)
                {
                    roles = DALImplementationFactory.Resolve<IRoleDAL>().GetAllGlobalRoleDetails();
                    RolesCacheService.AddGlobalRolesToCache(roles);
                }
                // Returns the full global list, inactive roles included, without filtering.
                return roles;
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception while fetching all global role details.", dbEx);
            }
        }

        /// <summary>
        /// Gets all the active roles for the given tenant
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        public List<Role> GetTenantRoleDetails(string tenantCode)
        {
            CheckAccess(PrivilegeConstants.ViewRole, "You don't have privilege to view role!");
            NorbeVex.Library.Guard.NullOrEmpty("tenantCode", tenantCode);
            try
            {
                // Same cache-aside pattern, keyed by tenant code. The cached list holds all of the
                // tenant's roles, and a new list with only the roles whose status is true is
                // returned.
                List<Role> roles = RolesCacheService.GetTenantRoleDetailsFromCache(tenantCode);
                if (roles == null)
                {
                    roles = DALImplementationFactory.Resolve<IRoleDAL>().GetAllTenantRoleDetails(tenantCode);
                    RolesCacheService.AddTenantRolesToCache(tenantCode, roles);
                }
                return roles.Where(x => x.Status.Value).ToList();

            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching active role details for tenant : {0}.",
                                        tenantCode), dbEx);
            }
        }

        /// <summary>
        /// Gets all the roles for the given tenant
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        public List<Role> GetAllTenantRoleDetails(string tenantCode)
        {
            CheckAccess(PrivilegeConstants.ViewRole, "You don't have privilege to view role!");
            NorbeVex.Library.Guard.NullOrEmpty("tenantCode", tenantCode);
            try
            {
                // Unfiltered counterpart of GetTenantRoleDetails over the same cache entry.
                // CopyAllRolesAndPrivilegesFromParent uses it so that inactive child roles also
                // count when checking for name clashes.
                List<Role> roles = RolesCacheService.GetTenantRoleDetailsFromCache(tenantCode);
                if (roles == null)
                {
                    roles = DALImplementationFactory.Resolve<IRoleDAL>().GetAllTenantRoleDetails(tenantCode);
                    RolesCacheService.AddTenantRolesToCache(tenantCode, roles);
                }
                return roles;
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching all role details for tenant : {0}.",
                                        tenantCode), dbEx);
            }
        }

        /// <summary>
        /// Gets the users in role.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <returns>The user ids.</returns>
        public string[] GetUsersInRole(string roleIdentifier)
        {
            // The call is refused when the configured provider is the user connection string DAL.
            // This test comes before argument validation, so under that provider even a null id
            // gets NotSupportedException. No privilege check is made.
            if (ConfigHelper.IsUserConnectionStringProvider)
            {
                throw new NotSupportedException("This service is not supported for UserConnectionString DAL Provider");
            }
            
            NorbeVex.Library.Guard.NullOrEmpty("roleIdentifier", roleIdentifier);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();
                
                return roleDAL.GetUsersInRole(roleIdentifier);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching user ids for Role Identifier : {0}",
                                        roleIdentifier), dbEx);
            }
        }


        /// <summary>
        /// Gets the users in role by tenant stratification.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <returns>The user ids.</returns>
        public string[] GetUsersInRoleByTenantStratification(string roleIdentifier, string tenantId)
        {
            // Same provider restriction as GetUsersInRole, followed by validation of both the role
            // and the tenant.
            if (ConfigHelper.IsUserConnectionStringProvider)
            {
                throw new NotSupportedException("This service is not supported for UserConnectionString DAL Provider");
            }
            
            Guard.NullOrEmpty("roleIdentifier", roleIdentifier);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();
                
                return roleDAL.GetUsersInRoleByTenantStratification(roleIdentifier, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception while fetching user ids based on Tenantstratification", dbEx);
            }
        }

        /// <summary>
        /// Batch form with the same provider restriction. It validates a non-empty id array and a
        /// tenant, then returns the DAL's dictionary of string lists unchanged.
        /// </summary>
        public Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string tenantId)
        {
            if (ConfigHelper.IsUserConnectionStringProvider)
            {
                throw new NotSupportedException("This service is not supported for UserConnectionString DAL Provider");
            }

            Guard.NullOrEmptyEnumerable<string>("roleIdentifiers", roleIdentifiers);

            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                return roleDAL.GetUsersInRoleByTenantStratification(roleIdentifiers, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception while fetching user ids based on Tenantstratification", dbEx);
            }
        }

        /// <summary>
        /// This method is to get all the users who are assigned to a particular role
        /// </summary>
        /// <param name="roleIdentifier">role Identifier</param>
        /// <param name="tenantId">tenant Id</param>
        /// <returns>user Ids</returns>
        public string[] GetUsersInRole(string roleIdentifier, string tenantId)
        {
            // Unlike the single-argument overload, this tenant-scoped lookup has no provider
            // restriction.
            Guard.NullOrEmpty("roleIdentifier", roleIdentifier);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                return roleDAL.GetUsersInRole(roleIdentifier, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching user ids for Role Identifier : {0}",
                                        roleIdentifier), dbEx);
            }
        }

        /// <summary>
        /// This method is to get all the users who are assigned to a particular roles
        /// </summary>
        /// <param name="roleIdentifier">role Identifier</param>
        /// <param name="tenantId">tenant Id</param>
        /// <returns>user Ids</returns>
        /// <exception cref="RoleException"></exception>
        public string[] GetUsersInRoles(string[] roleIdentifier, string tenantId)
        {
            // Needs a non-empty array of role ids and a tenant. The DAL returns a single array of
            // user ids for the whole set.
            Guard.NullOrEmptyEnumerable<string>("roleIdentifier", roleIdentifier);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                return roleDAL.GetUsersInRoles(roleIdentifier, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching user ids for Role Identifier : {0}",
                                        roleIdentifier), dbEx);
            }

        }

        /// <summary>
        /// Gets the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public string[] GetUserRoles(string userIdentifier, string tenantId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("userIdentifier", userIdentifier);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                // An empty tenant selects the DAL's tenant-less query. Otherwise the tenant is
                // passed as both the stratified and the role-assigning tenant. Example:
                // GetUserRoles("u1", "T1") calls GetUserRolesForTenant("u1", "T1", "T1").
                return string.IsNullOrEmpty(tenantId)
                    ? roleDAL.GetUserRoles(userIdentifier)
                    : roleDAL.GetUserRolesForTenant(userIdentifier, tenantId, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching roles for user : {0}", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Gets roles assigned to the user by tenant
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        /// <returns></returns>
        public string[] GetRolesAssignedToUserByTenant(string userId, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleAssignedTenantId", roleAssignedTenantId);

            try
            {
                return DALImplementationFactory.Resolve<IRoleDAL>().GetRolesAssignedToUserByTenant(userId, roleAssignedTenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching roles for user : {0}", userId), dbEx);
            }
        }

        /// <summary>
        /// Gets the user roles for a tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="stratifiedTenantId">The stratified tenant id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns>The Role Ids</returns>
        public string[] GetUserRolesForTenant(string userId, string stratifiedTenantId, string roleAssigningTenantId)
        {
            // When no assigning tenant is given, the stratified tenant stands in, which produces
            // the same DAL call as GetUserRoles with a tenant. Nothing is validated here, so a
            // null userId or stratified tenant goes straight to the DAL.
            if (string.IsNullOrEmpty(roleAssigningTenantId))
            {
                roleAssigningTenantId = stratifiedTenantId;
            }

            try
            {
                return DALImplementationFactory.Resolve<IRoleDAL>().GetUserRolesForTenant(userId, stratifiedTenantId, roleAssigningTenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching roles for user : {0}", userId), dbEx);
            }
        }

        /// <summary>
        /// Gets the user roles for the tenant
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="tenantId">tenant Id</param>
        /// <returns>The role ids</returns>
        ///
        public string[] GetUserRolesForTenant(string userId, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Calls the DAL's two-argument GetUserRolesForTenant. This is a different DAL
                // method from the three-argument form used by GetUserRoles.
                return DALImplementationFactory.Resolve<IRoleDAL>().GetUserRolesForTenant(userId, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching roles for user : {0}", userId), dbEx);
            }
        }

        /// <summary>
        /// Service method to get all roles assigned to a user
        /// </summary>
        /// <param name="userIdentifier">User Identifier</param>
        /// <returns>Role Identifiers</returns>
        public string[] GetUserRoles(string userIdentifier)
        {
            // Passing null selects the tenant-less branch of GetUserRoles.
            return GetUserRoles(userIdentifier, null);
        }        

        /// <summary>
        /// Adds the users to the role.
        /// </summary>
        /// <param name="userIdentifiers">The user identifiers.</param>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="tenantId">Tenant Identifier</param>
        public void AddUsersToRole(string[] userIdentifiers, string roleIdentifier, string tenantId)
        {
            CheckAccess(PrivilegeConstants.AddUserRole, "You don't have privilege to add user role!");

            NorbeVex.Library.Guard.NullOrEmpty("roleIdentifier", roleIdentifier);
            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("userIdentifiers", userIdentifiers);
            NorbeVex.Library.Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                // The role lookup also needs ViewRole. A role whose Status is null counts as
                // present. Only a missing role or an explicit false is rejected, with an
                // ArgumentException that is not wrapped.
                Role role = this.GetRoleDetailsByRoleId(roleIdentifier);
                if (role == null || (role.Status.HasValue && !role.Status.Value))
                    throw new ArgumentException("Given role doesnot exists in the system!");

                IUserDetailsService userService = (IUserDetailsService)ServiceLocator.GetServiceImplementation(typeof(IUserDetailsService));

                foreach (string user in userIdentifiers)
                {
                    UserDetails userDet = userService.GetUserDetailsByUserId(user);

                    // Tenant roles may only be given to members of the same tenant, compared
                    // case-insensitively on the membership tenant code. Global roles skip this
                    // check, although each user's details are still fetched. The loop stops at the
                    // first unknown or mismatching user, before anything is written.
                    if (!string.IsNullOrEmpty(role.TenantId))
                    {
                        if (userDet == null || userDet.MembershipDetails == null ||
                            !userDet.MembershipDetails.TenantCode.Equals(role.TenantId, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                                        "Tenant Code is not matching for User Id - {0} and Role Id - {1}.",
                                                        user, roleIdentifier));
                        }
                    }
                }

                // The duplicate check covers the whole batch: if any listed user already holds the
                // role, nothing is added. It runs before the transaction opens.
                if (roleDAL.CheckDuplicateUserRoleForUsers(userIdentifiers, roleIdentifier))
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                               "Already user has this role - {0}.", roleIdentifier));
                }

                var tenantSvc = (ITenantService)ServiceLocator.GetServiceImplementation(typeof(ITenantService));
                // The user-role rows and one tenant mapping per user are written in one scope, so
                // a failed mapping undoes the role insert. The mapping records the tenantId
                // parameter, not the role's own tenant, so a global role is assigned within the
                // tenant the caller names.
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                            new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    roleDAL.AddUsersToRole(userIdentifiers, roleIdentifier, tenantId);
                    
					foreach (string user in userIdentifiers)
                    {
                        tenantSvc.InsertUserRoleTenantMapping(user, roleIdentifier, tenantId);
                    }
					
                    ts.Complete();
                }

            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while inserting role - {0} to users ", roleIdentifier), dbEx);
            }
        }



        /// <summary>
        /// Adds the users to the role
        /// </summary>
        /// <param name="userIdentifiers">User Ids</param>
        /// <param name="roleIdentifier">Role Identifier</param>
        [Obsolete("This method will be removed from next version. Use AddUserToRoles with tenant Id API.", false)]
        public void AddUsersToRole(string[] userIdentifiers, string roleIdentifier)
        {
            // Same privilege check and validation as the tenant overload, but only the user-role
            // rows are written. No tenant mappings are added and no transaction scope is opened
            // here.
            CheckAccess(PrivilegeConstants.AddUserRole, "You don't have privilege to add user role!");

            NorbeVex.Library.Guard.NullOrEmpty("roleIdentifier", roleIdentifier);
            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("userIdentifiers", userIdentifiers);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                Role role = this.GetRoleDetailsByRoleId(roleIdentifier);
                if (role == null || (role.Status.HasValue && !role.Status.Value))
                    throw new ArgumentException("Given role doesnot exists in the system!");

                IUserDetailsService userService = (IUserDetailsService)ServiceLocator.GetServiceImplementation(typeof(IUserDetailsService));

                foreach (string user in userIdentifiers)
                {
                    UserDetails userDet = userService.GetUserDetailsByUserId(user);

                    if (!string.IsNullOrEmpty(role.TenantId))
                    {
                        if (userDet == null || userDet.MembershipDetails == null ||
                            !userDet.MembershipDetails.TenantCode.Equals(role.TenantId, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                                        "Tenant Code is not matching for User Id - {0} and Role Id - {1}.",
                                                        user, roleIdentifier));
                        }
                    }
                }

                if (roleDAL.CheckDuplicateUserRoleForUsers(userIdentifiers, roleIdentifier))
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                               "Already user has this role - {0}.", roleIdentifier));
                }

                roleDAL.AddUsersToRole(userIdentifiers, roleIdentifier);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while inserting role - {0} to users ", roleIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Adds the user roles
        /// </summary>
        /// <param name="userIdentifier">User Id</param>
        /// <param name="roleIdentifiers">Role Identifiers</param>
        [Obsolete("This method will be removed from next version. Use AddUserToRoles with tenant Id API.", false)]
        public void AddUserToRoles(string userIdentifier, string[] roleIdentifiers)
        {
            CheckAccess(PrivilegeConstants.AddUserRole, "You don't have privilege to add user role!");

            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIdentifier", roleIdentifiers);
            NorbeVex.Library.Guard.NullOrEmpty("userIdentifiers", userIdentifier);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                // The duplicate check is given an empty tenant. If the user already holds any of
                // the roles, the whole request is refused.
                if (roleDAL.CheckDuplicateUserRoleForRoles(userIdentifier, roleIdentifiers, string.Empty))
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                                                "Already user - {0} has this role.",
                                                                userIdentifier));
                }

                roleDAL.AddUserToRoles(userIdentifier, roleIdentifiers);

                // After the insert, the added role ids are handed to the cache for this user.
                RolesCacheService.AddUserRolesToCache(userIdentifier, roleIdentifiers);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while inserting roles to user : {0} ", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Adds the user roles
        /// </summary>
        /// <param name="userIdentifier">User Id</param>
        /// <param name="roleIdentifiers">Role Identifiers</param>
        /// <param name="tenantId">Tenant Identifier</param>
        public void AddUserToRoles(string userIdentifier, string[] roleIdentifiers, string tenantId)
        {
            CheckAccess(PrivilegeConstants.AddUserRole, "You don't have privilege to add user role!");

            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIdentifier", roleIdentifiers);
            NorbeVex.Library.Guard.NullOrEmpty("userIdentifiers", userIdentifier);
            NorbeVex.Library.Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();
                var tenantSvc = (ITenantService)ServiceLocator.GetServiceImplementation(typeof(ITenantService));

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                            new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    // Here the duplicate check runs inside the scope with the given tenant. If any
                    // role is already held, the whole request is refused. No cache call follows,
                    // unlike in the obsolete overload.
                    if (roleDAL.CheckDuplicateUserRoleForRoles(userIdentifier, roleIdentifiers, tenantId))
                    {
                        throw new ArgumentException("Already this user has the roles.");
                    }

                    roleDAL.AddUserToRoles(userIdentifier, roleIdentifiers);

                    // One mapping row per role ties the assignment to tenantId. The rows and the
                    // mappings commit together.
                    foreach (string role in roleIdentifiers)
                    {
                        tenantSvc.InsertUserRoleTenantMapping(userIdentifier, role, tenantId);
                    }

                    ts.Complete();
                }
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while inserting roles to user : {0} ", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Adds the user roles
        /// </summary>
        /// <param name="userIdentifier">User Id</param>
        /// <param name="roleIdentifiers">Role Identifiers</param>
        /// <param name="roleAssigningtenantId">Role assigning tenant Identifier</param>
        /// <param name="stratifiedTenantId">Stratified tenant Identifier</param>
        public void AddUserToRoles(string userIdentifier, string[] roleIdentifiers, string roleAssigningtenantId, string stratifiedTenantId)
        {
            CheckAccess(PrivilegeConstants.AddUserRole, "You don't have privilege to add user role!");

            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIdentifier", roleIdentifiers);
            NorbeVex.Library.Guard.NullOrEmpty("userIdentifiers", userIdentifier);
            // stratifiedTenantId is not validated. It drives the duplicate check and is stored in
            // each mapping, while the validated roleAssigningtenantId is recorded only in the
            // mappings. Example: user u1, roles [R1], assigning T1 and stratified T9 give the
            // mapping call (u1, R1, T9, T1).
            NorbeVex.Library.Guard.NullOrEmpty("tenantId", roleAssigningtenantId);

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                            new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    if (roleDAL.CheckDuplicateUserRoleForRoles(userIdentifier, roleIdentifiers, stratifiedTenantId))
                    {
                        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                                                   "Already user - {0} has this role.",
                                                                    userIdentifier));
                    }

                    roleDAL.AddUserToRoles(userIdentifier, roleIdentifiers);

                    var tenantSvc = (ITenantService)ServiceLocator.GetServiceImplementation(typeof(ITenantService));
                    foreach (string role in roleIdentifiers)
                    {
                        tenantSvc.InsertUserRoleTenantMapping(userIdentifier, role, stratifiedTenantId, roleAssigningtenantId);
                    }

                    ts.Complete();
                }

            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while inserting roles to user : {0} ", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        [Obsolete("This method will be removed from next version. Use AddUserToRoles with tenant Id API.", false)]
        public void UpdateUserRoles(string userIdentifier, string[] roleIdentifiers)
        {
            IAccessControlService accessControlSvc = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Either AddUserRole or DeleteUserRole is enough to proceed, even though the method
            // can both add and remove roles. Access is denied only when the caller has neither.
            if (!accessControlSvc.CheckPrivilege(PrivilegeConstants.AddUserRole) &&
                !accessControlSvc.CheckPrivilege(PrivilegeConstants.DeleteUserRole))
            {
                throw new System.UnauthorizedAccessException("Permission to access update user roles is denied.");
            }

            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIdentifier", roleIdentifiers);
            NorbeVex.Library.Guard.NullOrEmpty("userIdentifiers", userIdentifier);

            try
            {
                // Consolidate roles
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                List<string> insertRoles = new List<string>();
                List<string> deleteRoles = new List<string>();

                // Current roles are read with no tenant and then diffed by the three-list
                // ConsolidateRolesForUpdate. Example: holding [A, B] and asking for [B, C] gives
                // insert [C] and delete [A].
                string[] userRoles = GetUserRoles(userIdentifier);

                ConsolidateRolesForUpdate(roleIdentifiers, insertRoles, deleteRoles, userRoles);

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                            new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    // Inserts run before deletes inside one scope, so a failed delete also rolls
                    // back the inserts.
                    if (insertRoles != null && insertRoles.Count > 0)
                        roleDAL.AddUserToRoles(userIdentifier, insertRoles.ToArray());

                    if (deleteRoles != null && deleteRoles.Count > 0)
                        roleDAL.PermanentDeleteUserRole(userIdentifier, deleteRoles.ToArray());

                    ts.Complete();
                }

                // Runs only after the scope has committed, because an exception inside the using
                // block skips it. Only the inserted ids are passed to the cache.
                RolesCacheService.AddUserRolesToCache(userIdentifier, insertRoles.ToArray());
            }

            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while updating roles to user : {0} ", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        public void UpdateUserRoles(string userIdentifier, string[] roleIdentifiers, string tenantId)
        {
            // Here argument validation runs before the privilege check, the reverse of the
            // obsolete overload. Bad input therefore fails with the guard's exception even for
            // callers without the privilege.
            Guard.NullOrEmpty("tenantId", tenantId);

            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIdentifier", roleIdentifiers);
            NorbeVex.Library.Guard.NullOrEmpty("userIdentifiers", userIdentifier);

            IAccessControlService accessControlSvc = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessControlSvc.CheckPrivilege(PrivilegeConstants.AddUserRole) &&
                !accessControlSvc.CheckPrivilege(PrivilegeConstants.DeleteUserRole))
            {
                throw new System.UnauthorizedAccessException("Permission to access update user roles is denied.");
            }

            try
            {
                // Current roles are read for this tenant only, with the tenant acting as both
                // stratified and assigning tenant. Roles not returned by that query can never end
                // up in deleteRoles.
                string[] userRoles = GetUserRoles(userIdentifier, tenantId);

                List<string> insertRoles = new List<string>();
                List<string> deleteRoles = new List<string>();

                ConsolidateRolesForUpdate(roleIdentifiers, insertRoles, deleteRoles, userRoles);

                // Consolidate roles
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();
                var tenantSvc = (ITenantService)ServiceLocator.GetServiceImplementation(typeof(ITenantService));

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                            new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    // Each new role gets its user-role row and a mapping to tenantId within the
                    // same scope.
                    if (insertRoles != null && insertRoles.Count > 0)
                    {
                        roleDAL.AddUserToRoles(userIdentifier, insertRoles.ToArray());

                        // Add user tenant mappings
                        foreach (string role in insertRoles)
                        {
                            tenantSvc.InsertUserRoleTenantMapping(userIdentifier, role, tenantId);
                        }
                    }

                    // This tenant's mappings are removed before the user-role rows, both inside
                    // the scope, so either both changes commit or neither does.
                    if (deleteRoles != null && deleteRoles.Count > 0)
                    {
                        tenantSvc.DeleteUserRoleTenants(userIdentifier, deleteRoles.ToArray(), tenantId);
                        roleDAL.PermanentDeleteUserRole(userIdentifier, deleteRoles.ToArray());
                    }

                    ts.Complete();
                }

                RolesCacheService.AddUserRolesToCache(userIdentifier, insertRoles.ToArray());
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while updating roles to user : {0} ", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Updates the user roles
        /// </summary>
        /// <param name="userIdentifier">User Id</param>
        /// <param name="updateRoleIdentifiers">Role Identifiers to be added</param>
        /// <param name="deleteRoleIdentifiers">Role Identifiers to be deleted</param>
        [Obsolete("This method will be removed from next version. Use AddUserToRoles with tenant Id API.", false)]
        public void UpdateUserRoles(string userIdentifier, string[] updateRoleIdentifiers, string[] deleteRoleIdentifiers)
        {
            IAccessControlService accessControlSvc = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessControlSvc.CheckPrivilege(PrivilegeConstants.AddUserRole) &&
                !accessControlSvc.CheckPrivilege(PrivilegeConstants.DeleteUserRole))
            {
                throw new System.UnauthorizedAccessException("Permission to access update user roles is denied.");
            }

            NorbeVex.Library.Guard.NullOrEmpty("userIdentifiers", userIdentifier);

            try
            {
                List<string> insertRoles = new List<string>();
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                // Additive diff: only requested roles the user lacks are inserted. Current roles
                // come straight from the DAL's tenant-less GetUserRoles.
                ConsolidateRolesForUpdate(userIdentifier, updateRoleIdentifiers, insertRoles, roleDAL);

                // Consolidate roles
                List<string> deleteRoles = new List<string>();
                // This method does not check that the user holds the roles listed for deletion. A
                // role in both lists is inserted first and then deleted in the same transaction.
                // Example: user [A], update [B] and delete [B] insert B and then remove it.
                if (deleteRoleIdentifiers != null && deleteRoleIdentifiers.Count() > 0)
                    deleteRoles.AddRange(deleteRoleIdentifiers);

                TransactionOptions txOpt =
                    new TransactionOptions
                    {
                        IsolationLevel = IsolationLevel.ReadCommitted
                    };
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                {
                    if (insertRoles != null && insertRoles.Count > 0)
                        roleDAL.AddUserToRoles(userIdentifier, insertRoles.ToArray());

                    if (deleteRoles != null && deleteRoles.Count > 0)
                        roleDAL.PermanentDeleteUserRole(userIdentifier, deleteRoles.ToArray());

                    ts.Complete();
                }

                RolesCacheService.AddUserRolesToCache(userIdentifier, insertRoles.ToArray());
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while updating roles to user : {0} ", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Updates the user roles
        /// </summary>
        /// <param name="userIdentifier">User Id</param>
        /// <param name="updateRoleIdentifiers">Role Identifiers to be added</param>
        /// <param name="deleteRoleIdentifiers">Role Identifiers to be deleted</param>
        /// <param name="tenantId">Tenant Id</param>
        public void UpdateUserRoles(string userIdentifier, string[] updateRoleIdentifiers, string[] deleteRoleIdentifiers, string tenantId)
        {
            // Validation comes before the privilege check. Either role array may be null or empty,
            // in which case that side of the update does nothing.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("userIdentifiers", userIdentifier);

            IAccessControlService accessControlSvc = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessControlSvc.CheckPrivilege(PrivilegeConstants.AddUserRole) &&
                !accessControlSvc.CheckPrivilege(PrivilegeConstants.DeleteUserRole))
            {
                throw new System.UnauthorizedAccessException("Permission to access update user roles is denied.");
            }

            try
            {
                IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

                List<string> insertRoles = new List<string>();
                // Current roles come from the DAL's tenant-less GetUserRoles here, whereas the
                // three-argument tenant overload reads them for the tenant.
                ConsolidateRolesForUpdate(userIdentifier, updateRoleIdentifiers, insertRoles, roleDAL);

                // Consolidate roles
                List<string> deleteRoles = new List<string>();
                if (deleteRoleIdentifiers != null && deleteRoleIdentifiers.Count() > 0)
                    deleteRoles.AddRange(deleteRoleIdentifiers);

                var tenantSvc = (ITenantService)ServiceLocator.GetServiceImplementation(typeof(ITenantService));

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                            new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    // Each inserted role gets a mapping to tenantId. For deleted roles, this
                    // tenant's mappings are cleared first and then the user-role rows, all
                    // committing together.
                    if (insertRoles.Count > 0)
                    {
                        roleDAL.AddUserToRoles(userIdentifier, insertRoles.ToArray());

                        // Add user tenant mappings
                        foreach (string role in insertRoles)
                        {
                            tenantSvc.InsertUserRoleTenantMapping(userIdentifier, role, tenantId);
                        }
                    }

                    if (deleteRoles.Count > 0)
                    {
                        tenantSvc.DeleteUserRoleTenants(userIdentifier, deleteRoles.ToArray(), tenantId);

                        roleDAL.PermanentDeleteUserRole(userIdentifier, deleteRoles.ToArray());
                    }

                    ts.Complete();
                }

                RolesCacheService.AddUserRolesToCache(userIdentifier, insertRoles.ToArray());
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while updating roles to user : {0} ", userIdentifier), dbEx);
            }
        }

        /// <summary>
        /// Permanents the delete user role.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        public void PermanentDeleteUserRole(string userId, string[] roleIds)
        {
            CheckAccess(PrivilegeConstants.DeleteUserRole, "You don't have privilege to delete user role!");

            NorbeVex.Library.Guard.NullOrEmpty("userId", userId);
            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIds", roleIds);

            try
            {
                // No scope is opened here, so the delete joins the caller's ambient transaction
                // when called from the tenant overload. Afterwards the user's whole cache entry is
                // evicted, not just the removed roles.
                DALImplementationFactory.Resolve<IRoleDAL>().PermanentDeleteUserRole(userId, roleIds);
                RolesCacheService.DeleteUserRolesFromCache(userId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while deleting role details for user : {0}.", userId), dbEx);
            }
            catch (RoleException roleEx)
            {
                // A RoleException raised inside is replaced by a new one that carries only its
                // message and has no inner exception.
                throw new RoleException(roleEx.Message);
            }
        }


        /// <summary>
        /// Permanents the delete user role.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        public void PermanentDeleteUserRole(string userId, string[] roleIds, string tenantId)
        {
            // No privilege check runs before the mapping deletion. The DeleteUserRole check
            // happens in the nested call after the mappings are removed, and a denial there throws
            // before Complete, so the scope does not commit. This overload has no DbException
            // handler, so tenant service errors propagate as thrown.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable<string>("roleIds", roleIds);

            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                        new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                var tenantSvc = (ITenantService)ServiceLocator.GetServiceImplementation(typeof(ITenantService));
                tenantSvc.DeleteUserRoleTenants(userId, roleIds, tenantId);

                PermanentDeleteUserRole(userId, roleIds);

                ts.Complete();
            }
        }

        /// <summary>
        /// Gets the users count by role ids.
        /// </summary>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantCode">The tenant code.</param>
        public Dictionary<string, Dictionary<int, int>> GetUsersCountByRoleIds(string[] roleIds, string tenantCode)
        {
            Guard.NullOrEmpty("tenantCode", tenantCode);
            Guard.NullOrEmptyEnumerable<string>("roleIds", roleIds);

            try
            {
                // Has no privilege check. The DAL's nested dictionary is returned unchanged.
                return DALImplementationFactory.Resolve<IRoleDAL>()
                       .GetUsersCountByRoleIds(roleIds, tenantCode);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                                        "Exception while getting user counts in roles details for tenant : {0}.",
                                        tenantCode), dbEx);
            }

        }

        /// <summary>
        /// Searches the roles in other tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <returns>The role details.</returns>
        public List<Role> SearchRolesInOtherTenants(string searchValue, string[] tenantCodes)
        {
            // Requires SearchOtherTenantRoles. searchValue and tenantCodes reach the DAL without
            // validation. SearchAllRolesInOtherTenants below differs only in the DAL method it
            // calls.
            CheckAccess(PrivilegeConstants.SearchOtherTenantRoles, "Permission to access search other tenant Roles is denied.");

            try
            {
                return DALImplementationFactory.Resolve<IRoleDAL>().SearchRolesInOtherTenants(searchValue, tenantCodes);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(String.Format(CultureInfo.InvariantCulture,
                                        "Exception while searching role details for Role Name : {0}.",
                                        searchValue), dbEx);
            }
        }

        /// <summary>
        /// Searches the roles in other tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <returns>The role details.</returns>
        public List<Role> SearchAllRolesInOtherTenants(string searchValue, string[] tenantCodes)
        {
            CheckAccess(PrivilegeConstants.SearchOtherTenantRoles, "Permission to access search other tenant Roles is denied.");

            try
            {
                return DALImplementationFactory.Resolve<IRoleDAL>().SearchAllRolesInOtherTenants(searchValue, tenantCodes);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(String.Format(CultureInfo.InvariantCulture,
                                        "Exception while searching role details for Role Name : {0}.",
                                        searchValue), dbEx);
            }
        }

        /// <summary>
        /// Searches the roles in current tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCode">The tenant codes.</param>
        /// <returns>The role details.</returns>
        public List<Role> SearchRolesInCurrentTenant(string searchValue, string tenantCode)
        {
            // Searching the current tenant needs no privilege, only a non-empty tenant code.
            // searchValue may be null.
            Guard.NullOrEmpty("tenantCode", tenantCode);

            try
            {
                return DALImplementationFactory.Resolve<IRoleDAL>()
                       .SearchRolesInCurrentTenant(searchValue, tenantCode);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(String.Format(CultureInfo.InvariantCulture,
                                        "Exception while searching role details for Role Name : {0}.",
                                        searchValue), dbEx);
            }
        }

        /// <summary>
        /// Searches the roles in current tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCode">The tenant codes.</param>
        /// <returns>The role details.</returns>
        public List<Role> SearchAllRolesInCurrentTenant(string searchValue, string tenantCode)
        {
            Guard.NullOrEmpty("tenantCode", tenantCode);

            try
            {
                return DALImplementationFactory.Resolve<IRoleDAL>()
                       .SearchAllRolesInCurrentTenant(searchValue, tenantCode);
            }
            catch (DbException dbEx)
            {
                throw new RoleException(String.Format(CultureInfo.InvariantCulture,
                                        "Exception while searching role details for Role Name : {0}.",
                                        searchValue), dbEx);
            }
        }

        /// <summary>
        /// Gets the roles by service id.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <returns>The roles.</returns>
        public Dictionary<string, Role> GetRolesByServiceId(string serviceId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("serviceId", serviceId);
            try
            {
                // Wraps the single id in an array and reuses the multi-id DAL query, so both
                // overloads return the same dictionary shape.
                return DALImplementationFactory.Resolve<IRoleDAL>().GetRolesByServiceIds(new string[] { serviceId });
            }
            catch (DbException dbEx)
            {
                throw new RoleException(String.Format(CultureInfo.InvariantCulture,
                                        "Exception while fetching roles for service : {0}", serviceId), dbEx);
            }
        }

        /// <summary>
        /// Gets the roles by service ids.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns>The roles.</returns>
        public Dictionary<string, Role> GetRolesByServiceIds(string[] serviceIds)
        {
            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("serviceIds", serviceIds);
            try
            {
                return DALImplementationFactory.Resolve<IRoleDAL>().GetRolesByServiceIds(serviceIds);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception while fetching roles for services", dbEx);
            }
        }

        /// <summary>
        /// Gets the roles by service admin user.
        /// </summary>
        /// <param name="serviceAdminUserId">The service admin user id.</param>
        /// <returns>The roles.</returns>
        public Dictionary<string, Role> GetRolesByServiceAdminUser(string serviceAdminUserId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("serviceAdminUserId", serviceAdminUserId);
            // Gets the user's services from the license service and reuses GetRolesByServiceIds
            // with their keys. Returns null, not an empty dictionary, when the user has no
            // services. Failures from the license service are not wrapped here.
            Dictionary<string, Service> userDetail = ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).
                                                        GetServicesByUserId(serviceAdminUserId);
            
            if (userDetail != null && userDetail.Count > 0)
            {
                return GetRolesByServiceIds(userDetail.Keys.ToArray());
            }

            return null;
        }

        /// <summary>
        /// Get  Global roles by tenant
        /// </summary>
        /// <param name="tenantId">tenant identifier</param>
        /// <returns>Tenant roles</returns>
        public List<Role> GetGlobalRolesByTenant(string tenantId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("tenantId", tenantId);

            // Starts from the active global roles, which requires ViewRole, and drops those tied
            // to services the tenant is not licensed for. A null or empty role list is returned at
            // once.
            List<Role> roles = GetGlobalRoleDetails();

            if (roles == null || roles.Count == 0)
                return roles;

            ILicenseService licenseService =
                (ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService));

            // When the license service reports no services at all, every active global role is
            // returned unfiltered.
            Dictionary<string, Service> allServices = licenseService.GetAllServices();
            if (allServices != null && allServices.Count > 0)
            {
                Dictionary<string, Role> excludeRoles = null;
                TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId);

                // If the tenant has no license, or no licensed services, nothing is excluded and
                // all active global roles are returned.
                if (tenantLicense != null && tenantLicense.LicenseServiceDetails != null &&
                    tenantLicense.LicenseServiceDetails.Count > 0)
                {
                    // Removing the licensed services from the full set leaves the unlicensed ones.
                    // Example: services S1, S2 and S3 with S1 licensed leave S2 and S3. Every role
                    // GetRolesByServiceIds returns for those two is dropped.
                    foreach (string serviceId in tenantLicense.LicenseServiceDetails.Keys)
                    {
                        if (allServices.ContainsKey(serviceId))
                        {
                            allServices.Remove(serviceId);
                        }
                    }

                    if (allServices.Count > 0)
                    {
                        excludeRoles = GetRolesByServiceIds(allServices.Keys.ToArray());
                    }

                    if (excludeRoles != null && excludeRoles.Count > 0)
                    {
                        foreach (string roleId in excludeRoles.Keys)
                        {
                            // RemoveAll works on the new list built by ToList in
                            // GetGlobalRoleDetails, so the cached global list is not changed.
                            roles.RemoveAll(x => x.RoleId == roleId);
                        }
                    }
                }
            }

            return roles;
        }
        /// <summary>
        /// Get role details well with services
        /// </summary>
        /// <returns></returns>
        /// 
        public Role GetRoleDetailsWithServicesByRoleId(string roleId)
        {
            CheckAccess(PrivilegeConstants.ViewRole, "You don't have privilege to view roles!");
            NorbeVex.Library.Guard.NullOrEmpty("roleId", roleId);

            try
            {
                Role role = RolesCacheService.GetRoleForRoleIdFromCache(roleId);
                if (role == null)
                {
                    role = DALImplementationFactory.Resolve<IRoleDAL>().GetRoleDetailsByRoleId(roleId);
                    RolesCacheService.AddRoleToCache(role);
                }

                // Services are loaded on first request from the license service, and the cached
                // role is updated, so later calls skip that lookup. A role whose Services is
                // already set is returned as cached.
                if (role.Services == null)
                {
                    ILicenseService licenseSvc = (ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService));

                    role.Services = licenseSvc.GetServicesByRoleId(roleId);
                    RolesCacheService.UpdateRoleInCache(role);
                }

                return role;
            }
            catch (DbException dbEx)
            {
                throw new RoleException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching role details - Role Identifier : {0}.", roleId), dbEx);
            }
        }

        /// <summary>
        /// Copy All Roles And Privileges From Parent
        /// </summary>
        /// <param name="tenantId">tenant Id</param>
        /// <returns>number of roles copied</returns>
        public int CopyAllRolesAndPrivilegesFromParent(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            IAccessControlService accessControlSvc =
                (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // All three privileges are required: ViewRole, AddRole and AddRolePrivilege. This
            // differs from the either-or check in UpdateUserRoles.
            if (!accessControlSvc.CheckPrivilege(PrivilegeConstants.ViewRole) ||
                !accessControlSvc.CheckPrivilege(PrivilegeConstants.AddRole) ||
                !accessControlSvc.CheckPrivilege(PrivilegeConstants.AddRolePrivilege))
            {
                throw new System.UnauthorizedAccessException("Permission to Copy role is denied.");
            }

            int roleCount = 0;

            ITenantRelationService tenantRelSvc =
                   (ITenantRelationService)ServiceLocator.GetServiceImplementation(typeof(ITenantRelationService));

            // A tenant with no parent raises RoleException directly. No DbException handler
            // surrounds this method.
            TenantDetails tenant = tenantRelSvc.GetParentTenant(tenantId);
            if (tenant == null)
                throw new RoleException("Parent Details not available");

            string parentTenantId = tenant.TenantCode;

            //Read the Role of parent
            List<Role> parentTenantRoleDetails = GetTenantRoleDetails(parentTenantId);

            // Parent roles come from the active-only tenant query, child roles from the query that
            // returns all roles. So inactive parent roles are never copied, and an inactive child
            // role still blocks a copy with the same name. With no active parent roles the method
            // returns 0.
            if (parentTenantRoleDetails != null && parentTenantRoleDetails.Count > 0)
            {
                Dictionary<string, string> copyRoleIds = new Dictionary<string, string>();

                List<Role> roles = new List<Role>();

                //Get all roles on current Tenant
                List<Role> tenantRoleDetails = GetAllTenantRoleDetails(tenantId);
               
                foreach (var parentRole in parentTenantRoleDetails)
                {

                    
                    // The two named 'GR$' administrative roles are never copied. The segment after
                    // the first '$' is the name key, so 'P1$Audit' is copied as 'C1$Audit'. A
                    // child role whose key matches case-insensitively, such as 'C1$audit', blocks
                    // the copy.
                    if (!parentRole.RoleId.Equals("GR$Product_Admin") && !parentRole.RoleId.Equals("GR$Service_Admin"))
                    {
                        string roleName = parentRole.RoleId.Split('$')[1];
                        if (tenantRoleDetails is null || tenantRoleDetails.Where(x => roleName.Equals(x.RoleId.Split('$')[1], StringComparison.OrdinalIgnoreCase)).Count() == 0)
                        {
                            string roleId = tenantId + "$" + roleName;
                            // copyRoleIds maps each parent id to its new child id and drives the
                            // privilege remapping below. Each copy is created active in the child
                            // tenant with the parent's name and description.
                            copyRoleIds.Add(parentRole.RoleId, roleId);
                            roles.Add(new Role()
                            {
                                RoleId = roleId,
                                RoleName = parentRole.RoleName,
                                Description = parentRole.Description,
                                TenantId = tenantId,
                                Status = true
                            });

                        }
                    }
                }

                // Nothing is read or written when no role needs copying, and the count below is
                // then 0.
                if (copyRoleIds.Count > 0)
                {
                    // Copy Privileges
                    IPrivilegeService privilegeSvc =
                        (IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService));

                   //Read Privileges of the parent roles from parent tenant privilege
                    Dictionary<string, RolePrivilege> rolePrivillegesForTenants = 
                        privilegeSvc.GetPrivilegesForRoles(parentTenantId, copyRoleIds.Keys.ToArray());

                    // Each fetched privilege is rewritten in place for the child: Id is blanked,
                    // RoleId is mapped through copyRoleIds and TenantId is set to the child.
                    // Example: a privilege of 'P1$Audit' becomes one of 'C1$Audit' in tenant 'C1'.
                    if (rolePrivillegesForTenants != null && rolePrivillegesForTenants.Count > 0)
                    {
                        rolePrivillegesForTenants.Values.ToList().ForEach(x =>
                            {
                                x.Id = string.Empty;
                                x.RoleId = copyRoleIds[x.RoleId];
                                x.TenantId = tenantId;
                            });
                    }

                    TransactionOptions txOpt = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                    // Role inserts and privilege inserts commit together. Only after the commit is
                    // the child's cached role list evicted. The return value is the number of
                    // roles copied.
                    using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, txOpt))
                    {
                        //Create roles to current tenant
                        ((IRoleDAL)DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL))).AddRoles(roles);

                        if (rolePrivillegesForTenants != null && rolePrivillegesForTenants.Count > 0)
                        {
                            privilegeSvc.AddPrivilegesToRole(tenantId, rolePrivillegesForTenants.Values.ToList());
                        }

                        ts.Complete();
                    }

                    RolesCacheService.DeleteTenantRolesFromCache(tenantId);
                }

                roleCount = copyRoleIds.Count;
            }

            return roleCount;
        }

        /// <summary>
        /// This method is to get all the users who are assigned to a particular role based on the role assigned tenant id
        /// </summary>
        /// <param name="userId">user identifier</param>
        /// <param name="roleAssigningTenantId">role assigning tenantId</param>
        /// <returns>dictionary containing stratified tenant as a key and List of user ids as a value</returns>
        public Dictionary<string, List<string>> GetUsersInRoleTenantByStratification(string userId, string roleAssigningTenantId)
        {
            // The stratification queries from here on make no privilege check. They resolve the
            // DAL through GetDALImplementation and return its result unchanged.
            NorbeVex.Library.Guard.NullOrEmpty("userId", userId);
            NorbeVex.Library.Guard.NullOrEmpty("roleAssigningTenantId", roleAssigningTenantId);
            try
            {
                return ((IRoleDAL)(DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL)))).GetUsersInRoleTenantByStratification(userId, roleAssigningTenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while fetching the users in the role for the assigned tenant id", dbEx);
            }
        }

        /// <summary>
        /// This method is to get all the users who are assigned to a particular role of a tenant id based on the role assiging tenant Id
        /// </summary>
        /// <param name="roleId"> role identifier</param>
        /// <param name="stratifiedTenantId">stratified tenant id</param>
        /// <param name="roleAssigningTenantId">role assigning tenant id</param>
        /// <returns>user ids</returns>
        public string[] GetUsersInRoleByTenantStratification(string roleId, string stratifiedTenantId, string roleAssigningTenantId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("roleId", roleId);
            NorbeVex.Library.Guard.NullOrEmpty("stratifiedTenantId", stratifiedTenantId);
            NorbeVex.Library.Guard.NullOrEmpty("roleAssigningTenantId", roleAssigningTenantId);
            try
            {
                return ((IRoleDAL)(DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL)))).GetUsersInRoleByTenantStratification(roleId, stratifiedTenantId, roleAssigningTenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while fetching the users in the role by stratification for the assigned tenant id", dbEx);
            }
        }

        /// <summary>
        /// This method is to get all the users who are assigned to roles based on the role ids provided and based on the stratification tenant id and
        /// the role assigning tenant id
        /// </summary>
        /// <param name="roleIdentifiers">a list of role ids</param>
        /// <param name="stratifiedTenantId">stratified tenant id</param>
        /// <param name="roleAssigningTenantId">tenant id of the tenant which has assigned the list of roles</param>
        /// <returns>dictionary containing role id and a list of users assigned for a particular role in the given stratified tenant id and role assigning tenant id</returns>
        public Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string stratifiedTenantId, string roleAssigningTenantId)
        {
            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIdentifiers", roleIdentifiers);
            NorbeVex.Library.Guard.NullOrEmpty("stratifiedTenantId", stratifiedTenantId);
            NorbeVex.Library.Guard.NullOrEmpty("roleAssigningTenantId", roleAssigningTenantId);

            try
            {
                return ((IRoleDAL)(DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL)))).GetUsersInRoleByTenantStratification(roleIdentifiers, stratifiedTenantId, roleAssigningTenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while fetching the users by stratificiation", dbEx);
            }
        }

        /// <summary>
        /// This method is to get the list of roles that a user has been assigned to in the specified stratified tenant and assigned by the role assiging tenant
        /// id.
        /// </summary>
        /// <param name="userId">ser id</param>
        /// <param name="stratifiedTenantId">stratified tenant id</param>
        /// <param name="roleAssigningTenantId">role assigning tenant id</param>
        /// <returns>Dictionary containing stratified tenant id (which is the current context tenant) and role identifiers as a list of values</returns>
        public Dictionary<string, List<string>> GetUserRolesForStratifiedTenant(string userId, string stratifiedTenantId, string roleAssigningTenantId)
        {
            // roleAssigningTenantId is not validated and is passed to the DAL as it is, possibly
            // null.
            NorbeVex.Library.Guard.NullOrEmpty("userId", userId);
            NorbeVex.Library.Guard.NullOrEmpty("stratifiedTenantId", stratifiedTenantId);
            try
            {
                return ((IRoleDAL)(DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL)))).GetUserRolesForStratifiedTenant(userId, stratifiedTenantId, roleAssigningTenantId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while fetching the users in the role for the stratified tenant id", dbEx);
            }
        }

        /// <summary>
        /// This method is to get the user roles assigned by the role assigning tenantId in the stratified tenant Ids.
        /// </summary>
        /// <param name="userId">user identifier</param>
        /// <param name="stratifiedTenantIds">list of stratified tenant ids on which the user has been assigned with roles</param>
        /// <returns>Dictionary containing stratified tenant Id and an inner dictionary which has role assigning tenant id as key and a list of role identifiers as value</returns>
        public Dictionary<string, Dictionary<string, List<string>>> GetUserRolesForStratifiedTenants(string userId, string[] stratifiedTenantIds)
        {
            NorbeVex.Library.Guard.NullOrEmpty("userId", userId);
            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("stratifiedTenantIds", stratifiedTenantIds);

            try
            {
                return ((IRoleDAL)(DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL)))).GetUserRolesForStratifiedTenants(userId, stratifiedTenantIds);

            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while fetching the usersrole for the stratified tenants", dbEx);
            }
        }

        /// <summary>
        /// This method is to get the stratified tenants ans its role assigning tenant ids to which the user has been assiged with roles
        /// </summary>
        /// <param name="userId">user id</param>
        /// <returns>A dictionary containing stratified tenant ids as keys and a dictionary containing role assigning tenant ids and
        /// the list of role identifiers as values</returns>
        public Dictionary<string, Dictionary<string, List<string>>> GetStratifiedTenantAndRolesForUser(string userId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("userId", userId);
            try
            {
                return ((IRoleDAL)(DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL)))).GetStratifiedTenantAndRolesForUser(userId);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while fetching stratified tenant and roles for the user", dbEx);
            }
        }

        /// <summary>
        /// Deletes the user roles assigned by the given tenant
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        public void DeleteUserRoleAssignedByTenant(string userId, string[] roleIds, string roleAssignedTenantId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("userId", userId);
            NorbeVex.Library.Guard.NullOrEmptyEnumerable<string>("roleIds", roleIds);
            NorbeVex.Library.Guard.NullOrEmpty("roleAssigningTenantId", roleAssignedTenantId);
            // The DAL is resolved before the try block, so a failure there is not wrapped in
            // RoleException.
            IRoleDAL roleDAL = DALImplementationFactory.Resolve<IRoleDAL>();

            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required,
                                            new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    // Tenant mappings are removed one role at a time through the tenant details
                    // DAL, before deletability is checked. The check therefore sees the mappings
                    // as they stand after this removal.
                    var tenantSvc = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));

                    foreach (string roleId in roleIds)
                    {
                        tenantSvc.DeleteUserRoleTenants(userId, roleId, roleAssignedTenantId);
                    }

                    // Decides which user-role rows may be removed once this tenant's mapping is
                    // gone. A null or empty status map deletes every requested role; otherwise
                    // only roles marked true are deleted. Example: roles [R1, R2] with {R1: true,
                    // R2: false} delete R1 and keep the R2 row, while both mappings for this
                    // tenant are already removed.
                    Dictionary<string, bool> roleStatuses = 
                        roleDAL.CheckUserRoleDeletability(userId, roleIds, roleAssignedTenantId);

                    string[] rolesToBeDeleted =
                        roleStatuses == null || roleStatuses.Count < 1 ?
                        roleIds : roleStatuses.Where(roleStatus => roleStatus.Value.Equals(true)).
                                    Select(roleStatus => roleStatus.Key).ToArray();

                    roleDAL.PermanentDeleteUserRole(userId, rolesToBeDeleted);

                    ts.Complete();
                }
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while deleting the user role tenant mapping by the tenant id", dbEx);
            }
        }

        /// <summary>
        /// This method is to search the roles based on the search condition
        /// </summary>
        /// <param name="roleDetailsSearchCondition">search condition</param>
        /// <returns>role details</returns>
        public Dictionary<string,Role> SearchRoleDetails(RoleDetailsSearchCondition roleDetailsSearchCondition)
        {
            NorbeVex.Library.Guard.Null("roleDetailsSearchCondition", roleDetailsSearchCondition);
            // When the search names roles by id, a tenant is required unless IsGlobal is
            // explicitly true. IsGlobal false or unset with no TenantId throws RoleException.
            // Example: RoleId 'X' with IsGlobal null and no TenantId fails; the same search with
            // IsGlobal true passes.
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.RoleId) || (roleDetailsSearchCondition.RoleIds != null && roleDetailsSearchCondition.RoleIds.Count>0))
            {
                if (roleDetailsSearchCondition.IsGlobal.HasValue)
                {
                    if (roleDetailsSearchCondition.IsGlobal.Value!=true)
                    {
                        if (string.IsNullOrEmpty(roleDetailsSearchCondition.TenantId))
                        {
                            throw new RoleException ("Cannot fetch a tenant based role without a tenant Identifier");
                        }
                    }
                }
                if (!roleDetailsSearchCondition.IsGlobal.HasValue)
                {
                    if (string.IsNullOrEmpty(roleDetailsSearchCondition.TenantId))
                    {
                        throw new RoleException("Cannot fetch a tenant based role without a tenant Identifier");
                    }
                }
            }

            // The same tenant rule applies when searching by name. A condition with neither ids
            // nor names goes to the DAL with no tenant requirement.
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.RoleName) || (roleDetailsSearchCondition.RoleNames != null && roleDetailsSearchCondition.RoleNames.Count > 0))
            {
                if (roleDetailsSearchCondition.IsGlobal.HasValue)
                {
                    if (roleDetailsSearchCondition.IsGlobal.Value != true)
                    {
                        if (string.IsNullOrEmpty(roleDetailsSearchCondition.TenantId))
                        {
                            throw new RoleException("Cannot fetch a tenant based role without a tenant Identifier");
                        }
                    }
                }
                if (!roleDetailsSearchCondition.IsGlobal.HasValue)
                {
                    if (string.IsNullOrEmpty(roleDetailsSearchCondition.TenantId))
                    {
                        throw new RoleException("Cannot fetch a tenant based role without a tenant Identifier");
                    }
                }
            }

            try
            {
                // The validated condition is passed to the DAL unchanged, and the dictionary it
                // returns is handed back as is.
                return ((IRoleDAL)(DALImplementationFactory.GetDALImplementation(typeof(IRoleDAL)))).SearchRoleDetails(roleDetailsSearchCondition);
            }
            catch (DbException dbEx)
            {
                throw new RoleException("Exception occured while fetching the role details based on the search condition", dbEx);
            }

        }
    }
}
