/*
 * Answers whether the current user may use named privileges, optionally narrowed by data scopes on
 * an entity or reference id, and which tenants a user may act in for a privilege. Many checks
 * return true at once when the context carries product admin privilege. Role privileges are read
 * first from a request-wide GlobalContext entry named "RolePrivileges", and only the names not
 * found there are fetched from IPrivilegeService. SetDataScopes turns those role privileges into
 * DataScope and EntityBasedDataScope pairs through IDataAccessService, whose ValidateDataScope
 * then gives the per-entity answer. The tenant methods join role-wise tenants from ITenantService
 * with role privileges fetched per tenant.
 */
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using System;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.DAL;
namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// This class consists of methods which will check whether 
    /// the user is having the correct privilege to access the application.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class AccessControlService : IAccessControlService
    {
        /// <summary>
        /// This function checks whether the user is having a privilege.
        /// </summary>
        public bool CheckPrivilege(string privilege)
        {
            //For product admin the result should be always true
            if (Context.IsProductAdminPrivilege() || Context.IsElevatedPrivilege())
            {
                // Product admin or elevated context returns before the argument is read, so even a
                // null privilege gives true here.
                return true;
            }
            // An empty privilege name means nothing is required; for example CheckPrivilege("")
            // returns true for any user.
            if (string.IsNullOrEmpty(privilege))
            {
                return true;
            }
            // Otherwise only the privileges on the current UserIdentity decide, and no data scope
            // is consulted.
            return UserIdentity.HasPrivilege(privilege);
        }
        public bool[] CheckPrivileges(string[] privileges)
        {
            // A null input gives an empty array, not null, so callers can index the result by
            // position without a null test.
            if (privileges == null)
                return new bool[] { };

            //For product admin the result should be always true
            bool[] result = new bool[privileges.Length];
            // The result keeps the input order: result[i] answers privileges[i].
            for (int i = 0; i < privileges.Length; i++)
            {
                // Because || short-circuits, an admin or elevated context gives true for every
                // element without asking UserIdentity; for example {"A","B"} gives {true,true}.
                result[i] = (Context.IsProductAdminPrivilege() || Context.IsElevatedPrivilege()) || UserIdentity.HasPrivilege(privileges[i]);
            }

            return result;
        }
        /// <summary>
        /// This function checks whether the user is having all privileges.
        /// </summary>
        public bool CheckAllPrivileges(string[] privileges)
        {
            // The admin and elevated test comes before the null test, so either of them returns
            // true whatever the argument is.
            if ((Context.IsProductAdminPrivilege() || Context.IsElevatedPrivilege()))
            {
                return true;
            }
            if (privileges == null)
            {
                // A null list counts as no requirement and returns true; an empty array is still
                // passed on to HasAllPrivileges.
                return true;
            }
            // All names must be held by the current identity; data scopes play no part in this
            // check.
            return UserIdentity.HasAllPrivileges(privileges);
        }

        /// <summary>
        /// This function checks whether the user is having a privilege 
        /// for the specified entity with the given action.
        /// </summary>
        public bool CheckPrivilegeForEntity(BaseEntity entity, EntityAction action)
        {
            //For product admin the result should be always true
            if (Context.IsProductAdminPrivilege())
            {
                // Only product admin returns early here; an elevated context does not, unlike
                // CheckPrivilege.
                return true;
            }
            
            // The action's PrivilegeContext serves as the privilege name; action is dereferenced
            // here, so it must not be null.
            string privilegeName = action.PrivilegeContext;
            // The string overload checks product admin a second time, then checks the privilege
            // and applies the data scope.
            return CheckPrivilegeForEntity(entity, privilegeName);
        }

        /// <summary>
        /// This function checks whether the user is having a privilege 
        /// for the list of entities.
        /// </summary>
        public Dictionary<string, bool> CheckPrivilegeForEntityList(string entityIdentifier, Dictionary<string, BaseEntity> entities, EntityAction action)
        {
            // Arguments are passed in a different order than this method takes them, entities
            // first and identifier second, and a null action becomes a null privilege name.
            return CheckPrivilegeForEntityList(entities, entityIdentifier, action != null ? action.PrivilegeContext : null);
        }

        /// <summary>
        /// This function checks whether the user is having a privilege 
        /// for the specified entity.
        /// </summary>
        public bool CheckPrivilegeForEntity(BaseEntity entity, string privilegeName)
        {
            //For product admin the result should be always true
            if (Context.IsProductAdminPrivilege())
            {
                return true;
            }

            // The plain privilege check comes before any data scope lookup, so a user who lacks it
            // gets false without a service call.
            if (!UserIdentity.HasPrivilege(privilegeName))
            {
                return false;
            }
            // Once the privilege is held, a null entity still gives false, because a scope cannot
            // be checked without an entity.
            if (entity == null)
            {
                return false;
            }
            DataScope dataScope = null;
            EntityBasedDataScope entityBasedDataScope = null;

            // Resolves the single DataScope for this privilege, using the request cache first, and
            // the entity scope for that DataScope's Id.
            SetDataScopes(entity.EntityIdentifier, privilegeName, out dataScope, out entityBasedDataScope);


            // The final answer comes from ValidateDataScope with both scopes and the entity; both
            // scopes are null when no role privilege matched, and the outcome then rests on that
            // service.
            return ((IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService))).ValidateDataScope(dataScope, entityBasedDataScope, entity);
        }

        public Dictionary<string, bool> CheckPrivilegeForEntityList(Dictionary<string, BaseEntity> entities, string entityIdentifier, string privilegeName)
        {
            return null;
        }

        public Dictionary<string, bool> CheckPrivilegeForEntity(BaseEntity entity, string[] permissionlist)
        {
            // A null entity gives null, not an empty dictionary.
            if (entity == null)
            {
                return null;
            }

            DataScope dataScope = null;
            EntityBasedDataScope entityBasedDataScope = null;
            Dictionary<string, bool> result = null;

            Dictionary<string, DataScope> dicDataScope = null;
            Dictionary<string, EntityBasedDataScope> dicEntityDataScope = null;
            // Builds one scope pair per permission name; a name the user holds through no role
            // privilege gets no key or a null value.
            SetDataScopes(entity.EntityIdentifier, permissionlist, out dicDataScope, out dicEntityDataScope);

            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            result = new Dictionary<string, bool>();

            // Each name becomes one key through Add, so the names in permissionlist must be
            // distinct and the list must not be null.
            foreach (string item in permissionlist)
            {
                if (dicDataScope != null && dicDataScope.ContainsKey(item))
                {
                    dataScope = dicDataScope[item];
                }
                if (dicEntityDataScope != null && dicEntityDataScope.ContainsKey(item))
                {
                    entityBasedDataScope = dicEntityDataScope[item];
                }

                bool retVal = false;

                // When both scopes are known, scope validation decides; otherwise the plain
                // privilege check decides, so a name with no data scope gives HasPrivilege(item).
                if (dataScope != null && entityBasedDataScope != null)
                {
                    retVal = dataAccessService.ValidateDataScope(dataScope, entityBasedDataScope, entity);
                }
                else if (UserIdentity.HasPrivilege(item))
                {
                    retVal = true;
                }


                //For product admin the result should be always true
                if (Context.IsProductAdminPrivilege())
                {
                    result.Add(item, true);
                }
                else
                {
                    result.Add(item, retVal);
                }
            }

            return result;
        }

        public Dictionary<string, bool> CheckPrivilegeForEntity(string entityIdentifier, string referenceId, string[] permissionlist)
        {
            // Both the entity identifier and the reference id are needed; either one empty gives
            // null.
            if (string.IsNullOrEmpty(entityIdentifier) || string.IsNullOrEmpty(referenceId))
            {
                return null;
            }
            DataScope dataScope = null;
            EntityBasedDataScope entityBasedDataScope = null;
            Dictionary<string, bool> result = null;

            Dictionary<string, DataScope> dicDataScope = null;
            Dictionary<string, EntityBasedDataScope> dicEntityDataScope = null;
            // The scope pairs are keyed by permission name, in the same way as in the entity
            // overload above.
            SetDataScopes(entityIdentifier, permissionlist, out dicDataScope, out dicEntityDataScope);
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            result = new Dictionary<string, bool>();
            foreach (string item in permissionlist)
            {
                if (dicDataScope != null && dicDataScope.ContainsKey(item))
                {
                    dataScope = dicDataScope[item];
                }
                if (dicEntityDataScope != null && dicEntityDataScope.ContainsKey(item))
                {
                    entityBasedDataScope = dicEntityDataScope[item];
                }

                bool retVal = false;
                if (dataScope != null && entityBasedDataScope != null)
                {
                    // This overload validates against the entity identifier and reference id
                    // instead of a loaded entity object.
                    retVal = dataAccessService.ValidateDataScope(dataScope, entityBasedDataScope, entityIdentifier, referenceId);
                }
                else if (UserIdentity.HasPrivilege(item))
                {
                    retVal = true;
                }

                //For product admin the result should be always true
                if (Context.IsProductAdminPrivilege())
                {
                    result.Add(item, true);
                }
                else
                {
                    result.Add(item, retVal);
                }
            }

            return result;
        }
        /// <summary>
        /// This method will check whether the user is having the access to perform specifed  priveledges 
        /// </summary>
        /// <param name="entityIdentifier"></param>
        /// <param name="referenceIds"></param>
        /// <param name="permissionlist"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, bool>> CheckPrivilegeForFields(string entityIdentifier, string[] referenceIds, string[] permissionlist)
        {
            // Only the identifier is required; referenceIds is passed to the data access service
            // as given.
            if (string.IsNullOrEmpty(entityIdentifier))
            {
                return null;
            }
            Dictionary<string, DataScope> dataScopeDic = null;
            Dictionary<string, EntityBasedDataScope> entityDataScopeDic = null;
            Dictionary<string, Dictionary<string, bool>> result = new Dictionary<string, Dictionary<string, bool>>();
            SetDataScopes(entityIdentifier, permissionlist, out dataScopeDic, out entityDataScopeDic);
            // Resolve<T> is the generic form of the GetServiceImplementation lookups used
            // elsewhere in this class.
            IDataAccessService service = ServiceLocator.Resolve<IDataAccessService>();
            // Each permission maps to a dictionary from ValidateDataScope, or to null.
            foreach (string item in permissionlist)
            {
                //For product admin the result should be always true
                if (Context.IsProductAdminPrivilege())
                {
                    // Product admin stores null, the same value stored below when no data scope is
                    // found, so the two cases look alike in the result.
                    result.Add(item, null);
                }
                else if (dataScopeDic != null && dataScopeDic.ContainsKey(item))
                {
                    // SetDataScopes always adds a key to both dictionaries together, so the entity
                    // scope indexer finds the same key.
                    result.Add(item, service.ValidateDataScope(dataScopeDic[item], entityDataScopeDic[item], entityIdentifier, referenceIds));
                }
                else
                {
                    result.Add(item, null);
                }
            }
            return result;
        }

        /// <summary>
        /// Single-reference form: a permission with no scope entry gives true here, where the array
        /// form gives null.
        /// </summary>
        public Dictionary<string, bool> CheckPrivilegeForFields(string entityIdentifier, string referenceId, string[] permissionlist)
        {
            if (string.IsNullOrEmpty(entityIdentifier))
            {
                return null;
            }
            Dictionary<string, DataScope> dataScopeDic = null;
            Dictionary<string, EntityBasedDataScope> entityDataScopeDic = null;
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            SetDataScopes(entityIdentifier, permissionlist, out dataScopeDic, out entityDataScopeDic);
            IDataAccessService service = ServiceLocator.Resolve<IDataAccessService>();
            foreach (string item in permissionlist)
            {
                //For product admin the result should be always true
                if (Context.IsProductAdminPrivilege())
                {
                    result.Add(item, true);
                }
                else if (dataScopeDic != null && dataScopeDic.ContainsKey(item))
                {
                    // A key may be present with null scopes; those nulls are passed to
                    // ValidateDataScope as they are.
                    result.Add(item, service.ValidateDataScope(dataScopeDic[item], entityDataScopeDic[item], entityIdentifier, referenceId));
                }
                else
                {
                    // No scope entry means allowed, and UserIdentity is not consulted; for example
                    // a permission the user holds through no role still gives true.
                    result.Add(item, true);
                }
            }
            return result;
        }


        /// <summary>
        /// This function will check the privilages only, but not the data scopes
        /// </summary>
        /// <param name="entityIdentifier"></param>
        /// <param name="permissionlist"></param>
        /// <returns></returns>
        public Dictionary<string, bool> CheckPrivilegeForFields(string entityIdentifier, string[] permissionlist)
        {
            // As in the other field checks, an empty identifier gives null rather than an empty
            // dictionary.
            if (string.IsNullOrEmpty(entityIdentifier))
            {
                return null;
            }
            Dictionary<string, DataScope> dataScopeDic = null;
            Dictionary<string, EntityBasedDataScope> entityDataScopeDic = null;
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            // Only the DataScope Id is read below; the entity-based scopes are resolved but not
            // used here.
            SetDataScopes(entityIdentifier, permissionlist, out dataScopeDic, out entityDataScopeDic);
            //For product admin the result should be always true
            foreach (string item in permissionlist)
            {
                // AddToResultantDictionary ignores repeated names, so a duplicate in
                // permissionlist keeps its first result instead of throwing.
                if (Context.IsProductAdminPrivilege())
                {
                    AddToResultantDictionary(result, item, true);
                }
                else if (dataScopeDic != null && dataScopeDic.ContainsKey(item))
                {
                    // Only a data scope whose Id equals this fixed identifier gives false; any
                    // other scope, or a null scope value, gives true.
                    if (dataScopeDic[item] != null && !string.IsNullOrEmpty(dataScopeDic[item].Id) && dataScopeDic[item].Id.Equals("c2f725c8-8467-406f-b7bc-c71885ac9c90"))
                    {
                        AddToResultantDictionary(result, item, false);
                    }
                    else
                    {
                        AddToResultantDictionary(result, item, true);
                    }
                }
                else
                {
                    // Permissions without any scope entry default to true.
                    AddToResultantDictionary(result, item, true);
                }
            }
            return result;
        }

        /// <summary>
        /// This method sets the Data Scope in the first out and the EntityBasedDataScope in the second out, 
        /// corresponding to the permission.            
        /// </summary>
        public void SetDataScopes(string entityIdentifier, string permissionName, out DataScope dataScope, out EntityBasedDataScope entityDataScope)
        {
            // The privilege service is resolved up front but is only called when the request cache
            // has no match.
            IPrivilegeService privilegeService = (IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService));
            Dictionary<string, RolePrivilege> dicPrivileges = null;

            // The request-wide cache is tried first; it returns null rather than an empty
            // dictionary when nothing matches.
            dicPrivileges = GetRolePrivilegeFromRequest(permissionName);
            if (dicPrivileges == null)
            {
                // On a miss the role privileges are fetched for the identity's tenant, the
                // identity's roles and this permission.
                dicPrivileges = privilegeService.GetPrivilegesForRoles(UserIdentity.TenantID, UserIdentity.Roles, permissionName);
            }

            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            // GetDataScope reduces the set of role privileges to a single DataScope, which may be
            // null.
            dataScope = dataAccessService.GetDataScope(dicPrivileges);

            // The entity scope is looked up only when a DataScope exists; otherwise both outputs
            // are null.
            entityDataScope = (dataScope == null ? null : dataAccessService.GetEntityBasedDataScope(entityIdentifier, dataScope.Id));
        }

        /// <summary>
        /// This method creates the dictionary of the Data Scopes in the second and EntityBasedDataScopes in the third input, 
        /// corresponding to the permission id.
        /// </summary>
        public void SetDataScopes(string entityIdentifier, string[] permissionlist, out Dictionary<string, DataScope> dicDataScope, out Dictionary<string, EntityBasedDataScope> dicEntityDataScope)
        {
            IPrivilegeService privilegeService = (IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService));

            DataScope dataScope = null;
            EntityBasedDataScope entityDataScope = null;

            // Both dictionaries are created before any early return, so callers always get
            // non-null dictionaries, empty when the identifier or the list is empty.
            dicDataScope = new Dictionary<string, DataScope>();
            dicEntityDataScope = new Dictionary<string, EntityBasedDataScope>();
            if (string.IsNullOrEmpty(entityIdentifier))
            {
                return;
            }
            if (permissionlist == null || permissionlist.Length == 0)
            {
                return;
            }

            string[] missedPermissionList;

            Dictionary<string, RolePrivilege> dicPrivileges = null;

            // missedPermissionList starts as the full list and is narrowed to the names that no
            // cached role privilege carries.
            dicPrivileges = GetRolePrivilegeFromRequest(permissionlist, out missedPermissionList);

            // Only the missed names go to the privilege service; for example with {"A","B"} and
            // only A cached, the service is asked for B alone.
            if (missedPermissionList != null && missedPermissionList.Count() > 0)
            {
                Dictionary<string, RolePrivilege> dicRolePrivileges = privilegeService.GetPrivilegesForRolesAndPrivileges(UserIdentity.TenantID, UserIdentity.Roles, missedPermissionList);
                if (dicRolePrivileges != null && dicRolePrivileges.Count > 0)
                {
                    // Cached and fetched role privileges are merged into one dictionary keyed as
                    // the services key them.
                    dicPrivileges = (dicPrivileges == null || dicPrivileges.Count <= 0 ? dicRolePrivileges : dicPrivileges.Concat(dicRolePrivileges).ToDictionary(c => c.Key, c => c.Value));
                };
            }

            // When no role privilege is found at all, both dictionaries stay empty, so callers see
            // no key instead of a key with a null value.
            if (dicPrivileges != null && dicPrivileges.Count > 0)
            {
                foreach (var permissionName in permissionlist)
                {
                    // Selects the role privileges whose PrivilegeId equals this permission,
                    // compared case-sensitively, so the DataScope is derived per permission.
                    Dictionary<string, RolePrivilege> dicPrivilegeList = dicPrivileges.Where(c => c.Value.PrivilegeId.Equals(permissionName)).ToDictionary(c => c.Key, c => c.Value);

                    if (dicPrivilegeList != null && dicPrivilegeList.Count > 0)
                    {
                        IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));
                        dataScope = dataAccessService.GetDataScope(dicPrivilegeList);

                        entityDataScope = (dataScope == null ? null : dataAccessService.GetEntityBasedDataScope(entityIdentifier, dataScope.Id));

                        // The permission name is the key in both dictionaries, which keeps them in
                        // step for the callers that index one by the other.
                        dicDataScope.Add(permissionName, dataScope);
                        dicEntityDataScope.Add(permissionName, entityDataScope);
                    }
                    else
                    {
                        // A permission with no matching role privilege gets explicit null entries,
                        // so ContainsKey is true while the values are null.
                        dicDataScope.Add(permissionName, null);
                        dicEntityDataScope.Add(permissionName, null);
                    }
                }
            }
        }
        /// <summary>
        /// Get the tenant access privileges
        /// </summary>
        /// <param name="privileges">Privileges</param>
        /// <returns>Permission details</returns>
        public Dictionary<string, Dictionary<string, TenantDetails>> GetTenantAccessPrivileges(string[] privileges)
        {
            // Uses the signed-in user's id, so the "logged in user" branch of the overload is
            // taken.
            return GetTenantAccessPrivileges(UserIdentity.UserId, privileges);
        }
        /// <summary>
        /// Gets tenant access privileges for the given user
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="privileges">Privileges</param>
        /// <returns>Tenant access privileges</returns>
        public Dictionary<string, Dictionary<string, TenantDetails>> GetTenantAccessPrivileges(string userId, string[] privileges)
        {
            string tenantId = null;
            string[] userRoles = null;

            IRoleService roleService = ServiceLocator.Resolve<IRoleService>();

            // check whether the UserId is equals to the logged in user
            if (UserIdentity.UserId.Equals(userId))
            {
                // Roles come from the role service even for the current user; the tenant comes
                // from the identity.
                userRoles = roleService.GetUserRoles(userId);
                tenantId = UserIdentity.TenantID;
            }
            else  // Get the UserRoles and TenantId based on the User id
            {
                // For another user the tenant is the membership TenantCode; if the user or code is
                // missing, userRoles stays null and the method returns null.
                UserDetails user = ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByUserId(userId);
                if (user != null && user.MembershipDetails != null && !string.IsNullOrEmpty(user.MembershipDetails.TenantCode))
                {
                    userRoles = roleService.GetUserRoles(userId);
                    tenantId = user.MembershipDetails.TenantCode;
                }
            }

            // No roles or no tenant means no tenant access can be computed, so null is returned.
            if (userRoles == null || userRoles.Length == 0 || string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            //get the role wise tenants and its status (Stratification/Others)
            Dictionary<string, Dictionary<string, TenantDetails>> roleWiseTenants = ServiceLocator.Resolve<ITenantService>().GetRoleWiseTenantsByUserRoles(userId, userRoles);

            //get the distinct tenant ids(tenant keys) from the role wise tenants..
            List<string> authorizedTenantIds = roleWiseTenants.SelectMany(x => x.Value)
                                                             .Select(x => x.Key)
                                                             .Distinct().ToList();
            //add the logged in user's tenant id
            if (!authorizedTenantIds.Contains(tenantId))
            {
                // The user's own tenant is added only to the tenants queried for role privileges;
                // it reaches the result only if some role-wise entry lists it.
                authorizedTenantIds.Add(tenantId);
            }


            IPrivilegeService privilegeService = ServiceLocator.Resolve<IPrivilegeService>();

            // The result is keyed by privilege, and its inner keys are matched against the outer
            // keys of roleWiseTenants below.
            Dictionary<string, Dictionary<string, RolePrivilege>> rolePrivileges = privilegeService.GetRolePrivilegesForPrivileges(authorizedTenantIds.ToArray(), privileges);

            if (rolePrivileges != null && rolePrivileges.Count > 0)
            {
                Dictionary<string, Dictionary<string, TenantDetails>> result = new Dictionary<string, Dictionary<string, TenantDetails>>();

                //iterate for each privilege in request...
                foreach (string privilege in privileges.Where(x => rolePrivileges.ContainsKey(x)))
                {
                    //add the rolewise tenants
                    result.Add(privilege, new Dictionary<string, TenantDetails>());

                    // Tenants are collected across every role that grants the privilege; roles
                    // with no role-wise tenants add nothing.
                    foreach (var rolePrivilege in rolePrivileges[privilege])
                    {
                        if (roleWiseTenants.ContainsKey(rolePrivilege.Key))
                        {
                            foreach (var item in roleWiseTenants[rolePrivilege.Key])
                            {
                                // A tenant reached through several roles keeps the TenantDetails
                                // from the first role seen.
                                if (!result[privilege].ContainsKey(item.Key))
                                {
                                    result[privilege].Add(item.Key, item.Value);
                                }
                            }
                        }
                    }

                }

                return result;
            }

            // Null is returned when no role privilege matched any of the requested privileges.
            return null;
        }

        /// <summary>
        /// Gets Tenant Access based on Tenant Scope
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="privilege">Privilege</param>
        /// <param name="entityId">EntityId</param>
        /// <param name="operationalTenantId">operational Tenant Id</param>
        /// <param name="fetchType">Fetch Type</param>
        /// <returns>Tenant Access Details</returns>
        public Dictionary<string, TenantDetails> GetTenantAccessWithTenantScope(string userId, string privilege, string entityId, FetchType fetchType, string operationalTenantId)
        {
            // Each string argument must be non-empty before any lookup is done.
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("privilege", privilege);
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("operationalTenantId", operationalTenantId);
            TenantAccessService tenantAccessService = new TenantAccessService();

            // Starts from the tenant hierarchy reachable for the entity from the operational
            // tenant.
            Dictionary<string, TenantDetails> tenantDetailsList = tenantAccessService.GetTenantHierarchy(entityId, FetchType.FetchAccessableTenants, operationalTenantId);
            string[] tempPrivilege = { privilege };
            // Membership in this role name, not Context.IsProductAdminPrivilege, decides whether
            // the full hierarchy is returned unfiltered.
            if (!UserIdentity.IsInRole("GR$Product_Admin"))
            {
                // Privileged tenants are computed for the signed-in identity; a null result or
                // missing key becomes an empty set.
                Dictionary<string, Dictionary<string, TenantDetails>> tenantPrivileges = GetTenantAccessPrivileges(UserIdentity.UserId, tempPrivilege);
                Dictionary<string, TenantDetails> tempTenantDetailsList = (tenantPrivileges != null && tenantPrivileges.ContainsKey(privilege)) ? tenantPrivileges[privilege] : new Dictionary<string, TenantDetails>();
                // An empty hierarchy is returned as it is; otherwise only tenants in both sets
                // remain, for example hierarchy {T1,T2,T3} and privileged {T2,T4} give {T2} with
                // the hierarchy's TenantDetails.
                if (tenantDetailsList.Count > 0)
                {
                    var tenants = (from t in tenantDetailsList.Keys select t).Intersect(from t in tempTenantDetailsList.Keys select t);
                    Dictionary<string, TenantDetails> result = tenants.ToDictionary(t => t, t => tenantDetailsList[t]);
                    tenantDetailsList = result;
                }
            }
            return tenantDetailsList;
        }

        /// <summary>
        /// Checks tenant access privilege
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="privilege">Privilege</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>status</returns>
        public bool CheckTenantAccessPrivilege(string userId, string privilege, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("privilege", privilege);
            Guard.NullOrEmpty("tenantId", tenantId);

            // Product admin returns true after the arguments have been checked but before any role
            // lookup.
            if (Context.IsProductAdminPrivilege())
            {
                return true;
            }
            string[] userRoles;

            IPrivilegeService privilegeService = ServiceLocator.Resolve<IPrivilegeService>();
            IRoleService roleService = ServiceLocator.Resolve<IRoleService>();

            // User ids are compared case-insensitively here.
            if (UserIdentity.UserId.Equals(userId, StringComparison.OrdinalIgnoreCase))
            {
                // In the identity's own tenant the privileges already on the identity answer the
                // question directly.
                if (UserIdentity.TenantID.Equals(tenantId, StringComparison.OrdinalIgnoreCase))
                {
                    //current user's tenant
                    return UserIdentity.HasPrivilege(privilege);
                }
                else
                {
                    // For another tenant the roles the user holds there through stratification are
                    // flattened across all keys into one array.
                    Dictionary<string, List<string>> roleWiseTenant = roleService.GetUserRolesForStratifiedTenant(userId, tenantId, UserIdentity.TenantID);
                    userRoles = roleWiseTenant != null ? roleWiseTenant.SelectMany(x => x.Value).ToArray() : null;
                }
            }
            else
            {
                // Another user's details are loaded through the DAL, so their home tenant can be
                // compared with tenantId.
                IUserDetailDAL userDetailsDAL = DALImplementationFactory.Resolve<IUserDetailDAL>();
                DataFetchRequest request = new DataFetchRequest(userId);
                UserDetails user = userDetailsDAL.Fetch(request);
                // A match with the user's home tenant uses their ordinary roles; any other tenant
                // uses the stratified roles.
                if (user != null && user.MembershipDetails.TenantCode.Equals(tenantId, StringComparison.OrdinalIgnoreCase))
                {
                    //current tenant
                    userRoles = roleService.GetUserRoles(userId);
                }
                else
                {
                    Dictionary<string, List<string>> roleWiseTenant = roleService.GetUserRolesForStratifiedTenant(userId, tenantId, UserIdentity.TenantID);
                    userRoles = roleWiseTenant != null ? roleWiseTenant.SelectMany(x => x.Value).ToArray() : null;
                }
            }

            // No roles in the target tenant means no privilege, so the answer is false.
            if (userRoles == null || userRoles.Length == 0)
            {
                return false;
            }

            //get the role privileges for the user created tenant id..
            Dictionary<string, RolePrivilege> rolePrivilege = privilegeService.GetPrivilegesForRoles(tenantId, userRoles);

            // Role privileges are fetched for the target tenant, and the privilege ids are
            // compared case-insensitively.
            if (rolePrivilege != null && rolePrivilege.Count > 0)
            {
                if (rolePrivilege.Any(x => x.Value.PrivilegeId.Equals(privilege, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Checks tenant access with context tenant identifier
        /// </summary>        
        /// <param name="privilege">Privilege</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="entityId">Entity Id</param>        
        /// <param name="operationalTenantId">Operation Tenant Id</param>
        /// <param name="fetchType">Fetch Type</param>
        /// <returns>status</returns>
        public bool CheckTenantAccessWithTenantScope(string userId, string privilege, string tenantId, string entityId, FetchType fetchType, string operationalTenantId)
        {
            if (Context.IsProductAdminPrivilege())
            {
                return true;
            }
            bool result = false;
            ITenantAccessService tenantAccessService = (ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService));
            // Tenant access and the privilege must both hold; && skips the privilege lookup when
            // tenant access is already false.
            result = tenantAccessService.CheckTenantAccess(entityId, tenantId, fetchType, operationalTenantId);

            result = result && (CheckTenantAccessPrivilege(userId, privilege, tenantId));

            return result;
        }

        /// <summary>
        /// Gets rolas privileges from the request (Context) 
        /// </summary>
        /// <param name="permission">Permission</param>
        /// <returns>Dictionary<string, RolePrivilege> of Role Privilege</returns>
        private static Dictionary<string, RolePrivilege> GetRolePrivilegeFromRequest(string permission)
        {
            //Applied condition : Cause of sigle user with multiple tenants
            Dictionary<string, RolePrivilege> globalRolePrivilege = null;
            Dictionary<string, RolePrivilege> rolePrivilege = null;
            // The "RolePrivileges" entry is shared across the request, so repeated checks need not
            // call the privilege service again.
            if (GlobalContext.Contains("RolePrivileges"))
            {
                globalRolePrivilege = (Dictionary<string, RolePrivilege>)GlobalContext.Get("RolePrivileges");
            }

            if (globalRolePrivilege != null && globalRolePrivilege.Count > 0)
            {
                rolePrivilege = new Dictionary<string, RolePrivilege>();
                foreach (KeyValuePair<string, RolePrivilege> item in globalRolePrivilege)
                {
                    // PrivilegeId is compared case-sensitively against the requested permission.
                    if (item.Value.PrivilegeId.Equals(permission))
                    {
                        rolePrivilege.Add(item.Key, item.Value);
                    }
                }
            }

            // An empty filtered result is returned as null so the caller falls back to the
            // privilege service.
            if (rolePrivilege != null && rolePrivilege.Count > 0)
            {
                return rolePrivilege;
            }

            return null;
        }

        /// <summary>
        /// Gets rolas privileges from the request (Context) 
        /// </summary>
        /// <param name="permissionList">Permission List</param>
        /// <returns>Dictionary<string, RolePrivilege> of Role Privilege</returns>
        private static Dictionary<string, RolePrivilege> GetRolePrivilegeFromRequest(string[] permissionList, out string[] missedPermissionList)
        {
            // Set to the full list first, so every early exit reports all names as missed.
            missedPermissionList = permissionList;

            Dictionary<string, RolePrivilege> rolePrivilege = null;

            if (permissionList == null || permissionList.Count() < 1)
            {
                return rolePrivilege;
            }

            //Applied condition : Cause of sigle user with multiple tenants
            Dictionary<string, RolePrivilege> globalRolePrivilege = null;
            if (GlobalContext.Contains("RolePrivileges"))
            {
                globalRolePrivilege = (Dictionary<string, RolePrivilege>)GlobalContext.Get("RolePrivileges");
            }

            if (globalRolePrivilege != null && globalRolePrivilege.Count > 0)
            {
                // Names that no cached role privilege carries as PrivilegeId are passed back for
                // the caller to fetch.
                missedPermissionList = permissionList.Where(c => !(globalRolePrivilege.Values.Select(x => x.PrivilegeId)).Contains(c)).ToArray();
                // Keeps the cached role privileges whose PrivilegeId is among the requested names,
                // keyed as in the cache.
                rolePrivilege = globalRolePrivilege.Where(c => permissionList.Contains(c.Value.PrivilegeId)).ToDictionary(c => c.Key, c => c.Value);
            }

            if (rolePrivilege != null && rolePrivilege.Count > 0)
            {
                return rolePrivilege;
            }

            // Null when nothing matches, so the caller treats it the same as having no cache
            // entry.
            return null;
        }


        /// <summary>
        /// This method adds the specified key & status to the result dictionary, if it does not exists
        /// </summary>
        private static void AddToResultantDictionary(Dictionary<string, bool> dicResult, string key, bool status)
        {
            // When the key already exists it is left unchanged, so the first status added for a
            // key wins.
            if (!dicResult.ContainsKey(key))
            {
                dicResult.Add(key, status);
            }
        }
    }
}
