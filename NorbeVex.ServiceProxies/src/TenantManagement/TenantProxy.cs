using System;
using System.Collections.Generic;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.ServiceProxies.TenantManagement
{
    /// <summary>
    /// Tenant managemnet Proxy 
    /// </summary>
    public static partial class TenantProxy
    {
        /// <summary>
        /// Creates a tenant with related data like contact person details and its address
        /// </summary>
        /// <param name="tenantDetails">Tenant self</param>
        /// <param name="address">Tenant's address</param>
        /// <param name="contactDetails">Tenant's contact person details</param>
        /// <param name="tenantAdminUserdetail">Tenant Admin User</param>
        /// <param name="tenantAdminMembershipdetail">Tenant Admin Membership Details</param>
        /// <param name="tenantLicense">Tenant's license details including package policy</param>
        /// <returns>The Tenant Code.</returns>        
        public static string ProvisionTenant(TenantDetails tenantDetails, Address address, ContactDetails contactDetails, User tenantAdminUserdetail, MembershipDetails tenantAdminMembershipdetail,
            TenantLicense tenantLicense)
        {
            // Each call resolves the service from the locator anew, so whichever ITenantService
            // implementation is registered at call time receives the request; this proxy keeps no
            // state of its own.
            return ServiceLocator.Resolve<ITenantService>()
                                .ProvisionTenant(tenantDetails, address , contactDetails, tenantAdminUserdetail, tenantAdminMembershipdetail,
                                                    tenantLicense);
        }

        /// <summary>
        /// Creates a tenant with related data like contact person details and its address
        /// </summary>
        /// <param name="tenant">Tenant</param>
        /// <param name="tenantLicense">Tenant's license details including package policy</param>
        /// <returns>The Tenant Code.</returns>        
        public static string ProvisionTenant(Tenant tenant, TenantLicense tenantLicense)
        {
            // Overload taking a whole Tenant and its license; it forwards both unchanged to the
            // service.
            return ServiceLocator.Resolve<ITenantService>().ProvisionTenant(tenant, tenantLicense);
        }

        /// <summary>
        /// Creates a tenant with connectionstring(s) - 
        /// 
        /// If its a saas deployment then multiple connection string are allowed for different application
        /// which can be delimited by ';' 
        /// 
        /// eg: "Application=Default;ConnectionString=*****;Application=Workflow;ConnectionString=****;Application=Dashboard;ConnectionString=***"
        /// 
        /// If its a OnPremise deployment then its one connectionstring
        /// </summary>
        /// <param name="tenant">Tenant</param>
        /// <param name="tenantLicense">Tenant's license details including package policy</param>
        /// <param name="userConnectionString">
        /// Connection String(s) for the tenant
        /// Format : "Application=ApplciationName;ConnectionString=ConnectionStringValue"
        /// </param>
        /// <returns>The Tenant Code.</returns>
        public static string ProvisionTenantWithConnString(Tenant tenant, TenantLicense tenantLicense,
                                                           string userConnectionString)
        {
            // The null-or-empty check comes first because calling Trim on a null string would
            // throw; null and empty values are passed on as they are.
            if (!string.IsNullOrEmpty(userConnectionString))
            {
                // Only the outer whitespace is removed. Spaces inside the
                // "Application=...;ConnectionString=..." pairs stay, and the ';' separators are
                // not parsed here.
                userConnectionString = userConnectionString.Trim();
            }

            // The trimmed string, or the untouched null or empty one, goes on to the service,
            // which is left to read the one or more application connection strings.
            return ServiceLocator.Resolve<ITenantService>().ProvisionTenantWithConnString(tenant, tenantLicense,
                                                                                          userConnectionString);
        }

        /// <summary>
        /// Provision a tenant with different settings template
        /// </summary>
        /// <param name="tenant">Tenant</param>
        /// <param name="tenantLicense">Tenant's license details including package policy</param>
        /// <param name="tenantSettingsTemplate">The tenant settings template</param>
        /// <returns>
        /// The Tenant Code.
        /// </returns>
        public static string ProvisionTenant(Tenant tenant, TenantLicense tenantLicense,
                                             TenantSettingsTemplate tenantSettingsTemplate)
        {
            // Overload that also carries a settings template; overload resolution chooses it by
            // the third argument, so a null template needs a cast to choose it.
            return
                ServiceLocator.Resolve<ITenantService>().ProvisionTenant(tenant, tenantLicense, tenantSettingsTemplate);
        }

        /// <summary>
        /// Updates a tenant with related data like contact person details and its address
        /// </summary>
        /// <param name="tenantDetails">Tenant self</param>
        /// <param name="address">Tenant's address</param>
        /// <param name="contactDetails">Tenant's contact person details</param>
        /// <param name="tenantLicense">Tenant's license details including package policy</param>
        /// <returns>The Tenant Code.</returns>        
        public static string UpdateTenantInfo(TenantDetails tenantDetails, Address address, ContactDetails contactDetails,
            TenantLicense tenantLicense)
        {
            // Update path mirroring the four-part provisioning overload, without the admin user
            // and membership arguments.
            return ServiceLocator.Resolve<ITenantService>()
                                .UpdateTenantInfo(tenantDetails, address , contactDetails,
                                                    tenantLicense);
        }

        /// <summary>
        /// Updates a tenant with related data like contact person details and its address
        /// </summary>
        /// <param name="tenant">Tenant</param>
        /// <param name="tenantLicense">Tenant's license details including package policy</param>
        /// <returns>The Tenant Code.</returns>        
        public static string UpdateTenantInfo(Tenant tenant, TenantLicense tenantLicense)
        {
            // Forwards the whole Tenant and license to the service update.
            return ServiceLocator.Resolve<ITenantService>().UpdateTenantInfo(tenant, tenantLicense);
        }

        /// <summary>
        /// Gets tenant details
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Gets a tenant details</returns>
        public static Tenant GetTenantInfo(string tenantId)
        {
            // This forwards to GetTenantDetailsByTenantId under a different name; the overload
            // taking an operational tenant id is further down.
            return ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId);
        }

        /// <summary>
        /// Gets the all tenant details.
        /// </summary>
        public static List<TenantDetails> GetAllTenantDetails()
        {
            // Returns a List, whereas the active-tenant call below returns a Dictionary; callers
            // rely on whichever shape the service fills.
            return ServiceLocator.Resolve<ITenantService>().GetAllTenantDetails();
        }

        /// <summary>
        /// Gets the all active tenant details.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetAllActiveTenantDetails()
        {
            // The result is keyed by string, so each key maps to a single TenantDetails entry.
            return ServiceLocator.Resolve<ITenantService>().GetAllActiveTenantDetails();
        }

        /// <summary>
        /// Gets the tenant details.
        /// </summary>
        public static List<TenantDetails> GetTenantDetails()
        {
            // The parameterless overload and the overload taking an id array return different
            // shapes, a List and a Dictionary.
            return ServiceLocator.Resolve<ITenantService>().GetTenantDetails();
        }

        /// <summary>
        /// Gets the tenant details.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetTenantDetails(string[] tenantIds)
        {
            // The id array goes to the service exactly as given; nulls, empties and duplicates are
            // left for the service to handle.
            return ServiceLocator.Resolve<ITenantService>().GetTenantDetails(tenantIds);
        }

        /// <summary>
        /// Gets the tenants in trial.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetTenantsInTrial()
        {
            // Forwards directly; which tenants count as in trial is settled by the service.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsInTrial();
        }


        /// <summary>
        /// Gets  tenant details by url.
        /// </summary>
        public static TenantDetails GetTenantDetailsByURL(string url)
        {
            // The url is forwarded without trimming or normalising.
            return ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByURL(url);
        }

        /// <summary>
        /// Searches for the tenant details.
        /// </summary>
        /// <param name="condition">Caller's search condition</param>
        /// <returns>Search result according to the given condition</returns>
        public static TenantDetailsSearchResult SearchTenantDetails(TenantDetailsSearchCondition condition)
        {
            // The condition object is handed on whole; paging and filtering are done by the
            // service.
            return ServiceLocator.Resolve<ITenantService>().SearchTenantDetails(condition);
        }

        /// <summary>
        /// This method will be used to search tenants by tenant contact name or tenant name
        /// </summary>
        /// <param name="searchValue">This contains contact name or tenant name and is passed by the caller </param>
        /// <returns>Search result fo the TenantDetails is returned as List</returns>
        public static List<Tenant> SearchAllTenantDetails(string searchValue)
        {
            // The search value is not trimmed here, unlike the connection string in
            // ProvisionTenantWithConnString.
            return ServiceLocator.Resolve<ITenantService>().SearchAllTenantDetails(searchValue);
        }

        /// <summary>
        /// Gets the tenant info details.
        /// </summary>
        public static List<Tenant> GetTenantInfoDetails()
        {
            // Returns Tenant objects instead of TenantDetails.
            return ServiceLocator.Resolve<ITenantService>().GetTenantInfoDetails();
        }
        /// <summary>
        /// Gets the all tenant info details.
        /// </summary>
        public static List<Tenant> GetAllTenantInfoDetails()
        {
            // Counterpart to GetTenantInfoDetails that uses the service's "all" variant.
            return ServiceLocator.Resolve<ITenantService>().GetAllTenantInfoDetails();
        }
        /// <summary>
        /// Gets the tenant details for share users.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetTenantDetailsForShareUsers(string[] tenantIds)
        {
            // Separate service call for share-user lookups, apart from GetTenantDetails(string[]).
            return ServiceLocator.Resolve<ITenantService>().GetTenantDetailsForShareUsers(tenantIds);
        }

        /// <summary>
        /// Deletes the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public static void DeleteTenant(string tenantId)
        {
            // Soft and permanent deletion are two separate service calls; this one calls
            // DeleteTenant.
            ServiceLocator.Resolve<ITenantService>().DeleteTenant(tenantId);
        }

        /// <summary>
        /// Permanent delete tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public static void PermanentDeleteTenant(string tenantId)
        {
            // Calls the service's permanent delete, separate from DeleteTenant.
            ServiceLocator.Resolve<ITenantService>().PermanentDeleteTenant(tenantId);
        }

        /// <summary>
        /// Gets the number of tenant count per package.
        /// </summary>
        /// <param name="packageIds">The package ids.</param>
        public static Dictionary<string, Dictionary<int, int>> GetNumberOfTenants(string[] packageIds)
        {
            // Outer key is a string, inner map goes from int to int, as returned by the service.
            return ServiceLocator.Resolve<ITenantService>().GetNumberOfTenants(packageIds);
        }
        /// <summary>
        /// Get the tenantId from tenant code string.
        /// </summary>
        /// <param name="tenantCodeString">Input tenant code string</param>
        /// <returns>tenant id</returns>
        public static string GetTenantIdFromTenantCode(string tenantCodeString)
        {
            // The code string is forwarded with no parsing or trimming.
            return ServiceLocator.Resolve<ITenantService>().GetTenantIdFromTenantCode(tenantCodeString);
        }
        /// <summary>
        /// Get the tenant details for tenant code string.
        /// </summary>
        /// <param name="tenantCodeString">Input tenant code string</param>
        /// <returns>tenant details</returns>
        public static TenantDetails GetTenantDetailsForTenantCodeString(string tenantCodeString)
        {
            // This proxy name differs from the service method, GetTenantDetailsByTenantCodeString.
            return ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantCodeString(tenantCodeString);
        }
        /// <summary>
        /// Updates the approval status.
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="approvalStatus">The tenant Approval Status</param>
        public static void UpdateApprovalStatus(string tenantId, string approvalStatus)
        {
            // The approval status is a free string and is not checked here.
            ServiceLocator.Resolve<ITenantService>().UpdateApprovalStatus(tenantId, approvalStatus);
        }
        /// <summary>
        /// Gets the other tenant user roles by tenant and user id.
        /// </summary>
        /// <param name="otherTenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        public static IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId, string roleAssigningTenantId)
        {
            // The role-assigning tenant scopes the lookup; this single-tenant overload returns a
            // flat sequence of role strings.
            return ServiceLocator.Resolve<ITenantService>().GetOtherTenantUserRolesByTenantAndUserId(otherTenantId, userId, roleAssigningTenantId);
        }

        /// <summary>
        /// Gets other tenant user roles by tenant and user id.
        /// </summary>
        /// <param name="otherTenantIds">The tenant ids.</param>
        /// <param name="userId">The user id.</param>
        public static IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId)
        {
            // Overload with no role-assigning tenant; the result maps keys to role lists.
            return ServiceLocator.Resolve<ITenantService>().GetOtherTenantUserRolesByTenantAndUserId(otherTenantIds, userId);
        }

        /// <summary>
        /// Multi-tenant lookup scoped by the tenant that assigned the roles; the service keys the
        /// results by string.
        /// </summary>
        public static IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId, string roleAssigningTenantId)
        {
            // Forwards all three arguments unchanged.
            return ServiceLocator.Resolve<ITenantService>().GetOtherTenantUserRolesByTenantAndUserId(otherTenantIds, userId, roleAssigningTenantId);
        }

        /// <summary>
        /// Gets the tenant id's by user id and role id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        public static Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId, string roleAssignedTenantId)
        {
            // Scoped by the tenant under which the role was assigned; the overload without it is
            // further down.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByUserRole(userId, roleId, roleAssignedTenantId);
        }

        /// <summary>
        /// Gets the tenant id's by user id and roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public static Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId)
        {
            // Several roles in one call, scoped by the role-assigned tenant.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByUserRoles(userId, roleIds, roleAssignedTenantId);
        }

        /// <summary>
        /// Gets the tenant id's by user id and roles.
        /// </summary>
        public static Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(
            string userId, string[] roleIds, string roleAssignedTenantId)
        {
            // The outer dictionary comes from the service; this overload adds the role-assigned
            // tenant scope.
            return ServiceLocator.Resolve<ITenantService>().GetRoleWiseTenantsByUserRoles(userId, roleIds, roleAssignedTenantId);
        }

        /// <summary>
        /// Inserts the user role tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="stratitifiedTenantId">The tenant id.</param>
        public static string InsertUserRoleTenantMapping(string userId, string roleId, string stratitifiedTenantId, string roleAssigningTenantId)
        {
            // Returns the string the service produces; the parameter spelling stratitifiedTenantId
            // is kept as it stands.
            return ServiceLocator.Resolve<ITenantService>().InsertUserRoleTenantMapping(userId, roleId, stratitifiedTenantId, roleAssigningTenantId);
        }

        /// <summary>
        /// Inserts the user role tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static string InsertUserRoleTenantMapping(string userId, string roleId, string tenantId)
        {
            // Overload without a role-assigning tenant; it still returns the service's string.
            return ServiceLocator.Resolve<ITenantService>().InsertUserRoleTenantMapping(userId, roleId, tenantId);
        }

        /// <summary>
        /// Gets the stratified tenants by user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public static Dictionary<string, TenantDetails> GetStratifiedTenantsByUser(string userId, string tenantId)
        {
            // Both the user id and the tenant id go to the service.
            return ServiceLocator.Resolve<ITenantService>().GetStratifiedTenantsByUser(userId, tenantId);
        }

        /// <summary>
        /// Updates the user role tenat permission.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="stratifiedTenantIds">The tenant ids.</param>
        public static void UpdateUserRoleTenants(string userId, string roleId, string[] stratifiedTenantIds, string roleAssigningTenantId)
        {
            // Scoped update that passes the role-assigning tenant along with the stratified tenant
            // ids.
            ServiceLocator.Resolve<ITenantService>().UpdateUserRoleTenants(userId, roleId, stratifiedTenantIds, roleAssigningTenantId);
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        public static void DeleteUserRoleTenants(string userId, string roleId, string roleAssignedTenantId)
        {
            // Removes the mappings for a single role under the given role-assigned tenant.
            ServiceLocator.Resolve<ITenantService>().DeleteUserRoleTenants(userId, roleId, roleAssignedTenantId);
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public static void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId)
        {
            // Several roles for one tenant; the third argument here is a tenant id, not a
            // role-assigned tenant id.
            ServiceLocator.Resolve<ITenantService>().DeleteUserRoleTenants(userId, roleIds, tenantId);
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        public static void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds, string roleAssignedTenantId)
        {
            // One role across several tenants, scoped by the role-assigned tenant.
            ServiceLocator.Resolve<ITenantService>().DeleteUserRoleTenants(userId, roleId, tenantIds, roleAssignedTenantId);
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        public static void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId, string roleAssignedTenantId)
        {
            // Several roles, one tenant and a scope, each forwarded as given.
            ServiceLocator.Resolve<ITenantService>().DeleteUserRoleTenants(userId, roleIds, tenantId, roleAssignedTenantId);
        }

        /// <summary>
        /// Gets the tenant id's by user id and role id.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        public static Dictionary<string, TenantDetails> GetTenantsByRole(string roleId)
        {
            // Role-only lookup with no user involved.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByRole(roleId);
        }

        /// <summary>
        /// Gets the tenant id's by user id and roles.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetTenantsByRoles(string[] roleIds)
        {
            // Array form of GetTenantsByRole.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByRoles(roleIds);
        }

        /// <summary>
        /// Updates the role tenants.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        public static void UpdateRoleTenants(string roleId, string[] tenantIds)
        {
            // Role-to-tenant mapping with no user involved, unlike UpdateUserRoleTenants.
            ServiceLocator.Resolve<ITenantService>().UpdateRoleTenants(roleId, tenantIds);
        }

        /// <summary>
        /// Deletes the role tenants.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        public static void DeleteRoleTenants(string roleId, string[] tenantIds)
        {
            // Removes role-to-tenant links for the listed tenants only.
            ServiceLocator.Resolve<ITenantService>().DeleteRoleTenants(roleId, tenantIds);
        }

        /// <summary>
        /// Gets the Tenant specific to userroleId.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        public static Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId)
        {
            // Overload without the role-assigned tenant scope.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByUserRole(userId, roleId);
        }

        /// <summary>
        /// Gets the Tenant specific to userroleId.
        /// </summary>
        /// <param name="userRoleId">The userRoleId.</param>
        public static Dictionary<string, TenantDetails> GetTenantsByUserRole(string userRoleId)
        {
            // A single combined user-role id selects this overload; it shares the name with the
            // user-and-role overload.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByUserRole(userRoleId);
        }

        /// <summary>
        /// Gets the tenant id's by user id and roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public static Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds)
        {
            // Unscoped multi-role form.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByUserRoles(userId, roleIds);
        }

        /// <summary>
        /// Gets the tenant id's by user id and roles.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetTenantsByUser(string userId)
        {
            // Lookup by user only, with no role filter.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsByUser(userId);
        }

        /// <summary>
        /// Updates the user role tenat permission.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        public static void UpdateUserRoleTenants(string userId, string roleId, string[] tenantIds)
        {
            // Unscoped form of the user-role-tenant update.
            ServiceLocator.Resolve<ITenantService>().UpdateUserRoleTenants(userId, roleId, tenantIds);
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        public static void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds)
        {
            // Unscoped form with one role across several tenants.
            ServiceLocator.Resolve<ITenantService>().DeleteUserRoleTenants(userId, roleId, tenantIds);
        }

        /// <summary>
        /// Gets the tenants for current user.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetTenantsForCurrentUser()
        {
            // Takes no user id; the service works out which user is current.
            return ServiceLocator.Resolve<ITenantService>().GetTenantsForCurrentUser();
        }

        /// <summary>
        /// Gets role wise tenants by user roles.
        /// </summary>
        public static Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds)
        {
            // Unscoped form of the role-wise lookup.
            return ServiceLocator.Resolve<ITenantService>().GetRoleWiseTenantsByUserRoles(userId, roleIds);
        }

        /// <summary>
        /// Deletes the user role and tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void DeleteUserRoleAndTenantMapping(string userId, string roleId, string tenantId)
        {
            (ServiceLocator.GetServiceImplementation(typeof(ITenantService)) as ITenantService).DeleteUserRoleAndTenantMapping(userId, roleId, tenantId);
        }

        /// <summary>
        /// Gets the tenant details by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns>Tenant information.</returns>
        public static Tenant GetTenantDetailsByTenantId(string tenantId, string operationalTenantId)
        {
            // The operational tenant id is forwarded next to the target tenant id.
            return ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId, operationalTenantId);
        }

        /// <summary>
        /// Activates the tenant.
        /// </summary>
        /// <param name="activationKey">The activation key.</param>
        public static bool ActivateTenant(string activationKey)
        {
            // Returns the service's boolean result; nothing is checked here.
            return ServiceLocator.Resolve<ITenantService>().ActivateTenant(activationKey);
        }

        /// <summary>
        /// Gets the tenant activation details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public static TenantActivationDetails GetTenantActivationDetails(string tenantId)
        {
            // Forwards the tenant id to get its activation details.
            return ServiceLocator.Resolve<ITenantService>().GetTenantActivationDetails(tenantId);
        }
    }
}
