#region Namespace

using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.UserManagement;

#endregion

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// ActorRepository class
    /// </summary>
    /// <summary>
    /// Handles Role Users
    /// </summary>
    public class ActorRepository
    {
        #region Private Fields

        private static Dictionary<string, Dictionary<string, List<string>>> roleUserList = new Dictionary<string, Dictionary<string, List<string>>>();

        private static Dictionary<string, Dictionary<string, string>> userList = new Dictionary<string, Dictionary<string, string>>();

        #endregion
        /// <summary>
        /// GetUserIdsForRoles method
        /// </summary>
        /// <param name="tenantId">tenant Id</param>
        /// <param name="roleIds">Role Ids</param>
        /// <returns>UserIds</returns>
        /// <summary>
        /// Get related In RoleUserIds 
        /// </summary>
        public List<string> GetUserIdsForRoles(string tenantId, string[] roleIds)
        {
            List<string> userIds = new List<string>();
            // Each tenant's role-to-user map is loaded once and reused by later calls, so later
            // role or membership changes are not picked up by this class. A requested role that
            // the map lacks loads the map again with that role.
            bool tenantLoaded;
            lock (roleUserList)
            {
                tenantLoaded = roleUserList.ContainsKey(tenantId) && roleIds.All(roleUserList[tenantId].ContainsKey);
            }
            if (!tenantLoaded)
            {
                IRoleService roleService = (IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService));

                List<Role> roles = roleService.SearchRolesInCurrentTenant(string.Empty, tenantId);
                List<string> roleList = new List<string>();
                if (roles != null && roles.Count > 0)
                {
                    roles.ForEach(x => { roleList.Add(x.RoleId); });
                }
                // The caller's roleIds are merged into the tenant role list, so roles not returned
                // by the tenant search are also loaded and cached for that tenant.
                roleList.AddRange(roleIds);
                roleList = roleList.Distinct().ToList();
                if (roleUserList == null)
                {
                    roleUserList = new Dictionary<string, Dictionary<string, List<string>>>();
                }
                Dictionary<string, List<string>> roleUsers = roleService.GetUsersInRoleByTenantStratification(roleList.ToArray(), tenantId);
                foreach (string roleId in roleList)
                {
                    // Users from the per-role lookup are appended to those from the stratified
                    // lookup without removing duplicates.
                    string[] roleUserIds = roleService.GetUsersInRole(roleId, tenantId);
                    if (roleUserIds != null && roleUserIds.Count() > 0)
                    {
                        if (roleUsers.ContainsKey(roleId))
                        {
                            roleUsers[roleId].AddRange(roleUserIds);
                        }
                        else
                        {
                            roleUsers.Add(roleId, roleUserIds.ToList());
                        }
                    }
                    else if (!roleUsers.ContainsKey(roleId))
                    {
                        // A role without users is still listed, so it is not loaded again.
                        roleUsers.Add(roleId, new List<string>());
                    }
                }
                lock (roleUserList)
                {
                    // Roles the tenant's cached map holds that this call did not load (asked for
                    // earlier, or added by another call meanwhile) are kept in the new map.
                    if (roleUserList.ContainsKey(tenantId))
                    {
                        roleUserList[tenantId].Where(x => !roleUsers.ContainsKey(x.Key)).ToList().ForEach(x => roleUsers.Add(x.Key, x.Value));
                    }
                    roleUserList[tenantId] = roleUsers;
                }
            }
            // Roles not among roleIds are ignored. The same user appears more than once if it
            // belongs to several requested roles, or if both role lookups returned it.
            Dictionary<string, List<string>> tenantRoleUsers;
            lock (roleUserList)
            {
                tenantRoleUsers = roleUserList[tenantId];
            }
            tenantRoleUsers.Where(x => roleIds.Contains(x.Key)).ToList().ForEach(x =>
                {
                    userIds.AddRange(x.Value);
                });
            return userIds;
        }

        /// <summary>
        /// GetUserIdsForUserName method
        /// </summary>
        /// <param name="tenantId">tenant Id</param>
        /// <param name="userNames">User Names</param>
        /// <returns>user Ids</returns>
        /// <summary>
        /// Get related UserIds In user Name
        /// </summary>
        public List<string> GetUserIdsForUserName(string tenantId, string[] userNames)
        {
            List<string> userIds = new List<string>();
            // Each tenant's user id to user name map is loaded once and reused by later calls.
            bool tenantLoaded;
            lock (userList)
            {
                tenantLoaded = userList.ContainsKey(tenantId);
            }
            if (!tenantLoaded)
            {
                if (userList == null)
                {
                    userList = new Dictionary<string, Dictionary<string, string>>();
                }
                IUserDetailsService userDetailsService = (IUserDetailsService)ServiceLocator.GetServiceImplementation(typeof(IUserDetailsService));
                Dictionary<string, UserDetails> users = userDetailsService.SearchUserDetails(new NorbeVex.Model.SearchParameters() { searchCondition = new UserDetailsSearchCondition() { TenantId = tenantId } });
                Dictionary<string, string> userDetailsList = new Dictionary<string, string>();
                users.Values.ToList().ForEach(x =>
                    {
                        // Add throws if two entries share a user id.
                        userDetailsList.Add(x.User.UserId, x.MembershipDetails.UserName);
                    });
                lock (userList)
                {
                    if (!userList.ContainsKey(tenantId))
                    {
                        userList.Add(tenantId, userDetailsList);
                    }
                }
            }
            // Matching is by exact user name; several user ids with the same name are all
            // returned, in map order.
            Dictionary<string, string> tenantUsers;
            lock (userList)
            {
                tenantUsers = userList[tenantId];
            }
            tenantUsers.Where(x => userNames.Contains(x.Value)).ToList().ForEach(x =>
                {
                    userIds.Add(x.Key);
                });
            return userIds;
        }
    }
}
