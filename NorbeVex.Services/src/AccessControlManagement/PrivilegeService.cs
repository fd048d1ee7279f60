/*
 * Serves privilege and role-privilege requests by merging privileges from the configuration
 * manager with tenant privileges read through the IPrivilegeDAL that DALImplementationFactory
 * resolves, and the configured entry wins when both sources share a key. Reads tied to a tenant
 * keep only the privilege keys found in that tenant's license from ILicenseService. The
 * role-privilege paths then pass the filtered map to an optional post-processor and attach dynamic
 * datascope values in one batch query. Several writes that change role assignments check the
 * caller through IAccessControlService before validating arguments and calling the DAL. The
 * current user's role-privilege map is also stored in GlobalContext under RolePrivileges.
 */
namespace NorbeVex.Services.AccessControlManagement
{
    using NorbeVex.Configuration;
    using NorbeVex.DAL.AccessControlManagement;
    using NorbeVex.DAL.LicenseManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.AccessControlManagement;
    using NorbeVex.Model.LicenseManagement;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.LicenseManagement;
    using NorbeVex.ServiceContracts.UserManagement;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.Transactions;
    /// <summary>
    /// This class pass the functionality value to  methods in Service Layer
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class PrivilegeService : IPrivilegeService
    {
        /// <summary>
        /// Created with each service instance. It supplies the configured privileges that every
        /// merge in this class reads first, so its entries take precedence over database entries
        /// with the same key.
        /// </summary>
        private CelloConfigurationManager configurationService = new CelloConfigurationManager();

        /// <summary>
        /// GetPrivilegeNamesOfCurrentUser and ConsolidatePrivilege both look up this name in
        /// ProcessorProviderFactory. If no provider is registered under it, or the provider is not
        /// an IEntityPostProcessor, the post-fetch step is skipped.
        /// </summary>
        private const string PostProcessorName = "PrivilegeServicePostProcessor";

        #region Find Methods

        /// <summary>
        /// Gets all privileges available for access control
        /// </summary>
        public List<Privilege> GetAllPrivileges()
        {
            // Configured privileges are read first, then the DAL privileges for the tenant taken
            // from UserIdentity. Neither call sits in a try block, so a DbException here reaches
            // the caller unchanged.
            Dictionary<string, Privilege> configuredPrivileges = this.configurationService.GetAllPrivileges();
            Dictionary<string, Privilege> onDemandPrivileges = DALImplementationFactory.Resolve<IPrivilegeDAL>().GetAllPrivileges(UserIdentity.TenantID);

            if (configuredPrivileges == null)
            {
                // With no configured map, the result is just the database list, or null when the
                // DAL also returned null.
                return onDemandPrivileges == null ? null : onDemandPrivileges.Values.ToList();
            }
            else if (onDemandPrivileges != null)
            {
                // Concat puts configured entries before database ones, so First keeps the
                // configured value for a shared key. For example, configured {A: p1} and database
                // {A: p2, B: p3} give {A: p1, B: p3}.
                configuredPrivileges = configuredPrivileges.Concat(onDemandPrivileges).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
            }

            // configuredPrivileges is non-null on this path. The list follows dictionary
            // enumeration order and is not sorted.
            return configuredPrivileges == null ? null : configuredPrivileges.Values.ToList();
        }

        /// <summary>
        /// Gets the privileges for the tenant license
        /// </summary>
        /// <param name="tenantCode">unique tenant code or Tenant Id</param>
        /// <param name="searchPrivilege">matching Privilege Name </param>
        public List<Privilege> GetPrivileges(string searchPrivilege, string tenantCode)
        {
            // tenantCode drives both the DAL search and the license lookup, so it is checked
            // before anything runs. searchPrivilege goes unchecked to both sources.
            Guard.NullOrEmpty("tenantCode", tenantCode);

            try
            {
                // Both sources receive the same search text, and each applies its own matching.
                Dictionary<string, Privilege> configuredPrivileges = this.configurationService.SearchPrivileges(searchPrivilege);
                Dictionary<string, Privilege> onDemandPrivileges = DALImplementationFactory.Resolve<IPrivilegeDAL>().GetPrivileges(searchPrivilege, tenantCode);

                List<Privilege> privileges = null;

                if (configuredPrivileges == null)
                {
                    configuredPrivileges = onDemandPrivileges;
                }
                else if (onDemandPrivileges != null)
                {
                    // Same merge rule as in GetAllPrivileges: on a duplicate key the configured
                    // privilege is kept and the database one is dropped.
                    configuredPrivileges = configuredPrivileges.Concat(onDemandPrivileges).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
                }

                if (configuredPrivileges != null)
                {
                    privileges = configuredPrivileges.Values.ToList();
                }

                // Stays null when nothing matched the search. Callers can therefore tell nothing
                // found (null) apart from found but not licensed (empty list).
                List<Privilege> targetPrivileges = null;

                if (privileges != null
                    && privileges.Count > 0)
                {
                    // The license is read only when there is something to filter, so a search with
                    // no matches never calls the license service.
                    TenantLicense tenantLicense = ServiceLocator.Resolve<ILicenseService>().GetTenantLicense(tenantCode);
                    List<string> privilegeIds = new List<string>();

                    if (tenantLicense != null
                        && tenantLicense.LicensePrivilegeDetails != null)
                    {
                        // License privilege keys act as the allow list. If the license or its
                        // details are missing, the list stays empty and every privilege is
                        // filtered out below.
                        privilegeIds = tenantLicense.LicensePrivilegeDetails.Keys.ToList();
                    }

                    targetPrivileges = new List<Privilege>();

                    // privileges is already known to be non-empty here, so the effective condition
                    // is a license with at least one privilege key.
                    if (privilegeIds != null
                        && privilegeIds.Count > 0
                        && privileges != null
                        && privileges.Count > 0)
                    {
                        foreach (Privilege privilege in privileges)
                        {
                            // A privilege is kept when its own Id is licensed, and otherwise when
                            // its BasePrivilege is. With license keys {View}, a privilege
                            // {Id=ViewExport, BasePrivilege=View} is kept through its base, while
                            // {Id=Edit, BasePrivilege empty} is dropped.
                            if (privilegeIds.Contains(privilege.Id))
                            {
                                targetPrivileges.Add(privilege);
                            }
                            else if (!string.IsNullOrEmpty(privilege.BasePrivilege) && privilegeIds.Contains(privilege.BasePrivilege))
                            {
                                targetPrivileges.Add(privilege);
                            }
                        }
                    }
                }

                return targetPrivileges;
            }
            catch (DbException sqlErr)
            {
                // Only database and license failures are rewrapped, with the tenant code in the
                // message. Anything Guard raises happens before the try block and passes through
                // as is.
                throw new PrivilegeException(
                                "Exception while fetching privilege details for Tenant Code : " + tenantCode + ".", sqlErr);
            }
            catch (LicenseException licenseErr)
            {
                throw new PrivilegeException(
                                "Exception while fetching privilege details for Tenant Code : " + tenantCode + ".", licenseErr);
            }
        }

        /// <summary>
        /// Retrieves a privilege
        /// </summary>
        /// <param name="privilegeIdentifier">The privilege identifier.</param>
        public Privilege GetPrivilege(string privilegeIdentifier)
        {
            // Validated before the cache is touched, so an empty identifier never reaches the
            // cache or the DAL.
            Guard.NullOrEmpty("privilegeIdentifier", privilegeIdentifier);

            try
            {
                // Lookup order is cache, then configuration, then the DAL for the current tenant.
                // The first non-null result wins, so a configured privilege hides a tenant
                // privilege with the same identifier.
                Privilege privilege = PrivilegeCacheService.GetPrivilegeFromCache(privilegeIdentifier);

                if (privilege == null)
                {
                    privilege = this.configurationService.GetPrivilege(privilegeIdentifier);

                    if (privilege == null)
                    {
                        // The tenant comes from UserIdentity, while the cache key passed below is
                        // only the privilege identifier.
                        privilege = DALImplementationFactory.Resolve<IPrivilegeDAL>().GetPrivilege(privilegeIdentifier, UserIdentity.TenantID);
                    }

                    // Whatever was found is handed to the cache, including null when neither
                    // source had it. The configuration and DAL are consulted only when the cache
                    // returns null.
                    PrivilegeCacheService.AddPrivilegeToCache(privilegeIdentifier, privilege);
                }

                return privilege;
            }
            catch (DbException sqlErr)
            {
                // The DbException is kept as the inner exception, and the message is formatted
                // with the invariant culture.
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                                                           "Exception while fetching Privilege details for Privilege Identifier : {0}", privilegeIdentifier),
                                             sqlErr);
            }
        }

        /// <summary>
        /// Retrieves the privilege objects for the given privilege Ids.
        /// </summary>
        /// <param name="privilegeIds">The privilege ids.</param>
        public Dictionary<string, Privilege> GetPrivileges(string[] privilegeIds)
        {
            // Loads the full merged privilege list and filters it in memory. Contains on the array
            // is a linear scan, so the cost grows with both sizes.
            Guard.NullOrEmptyEnumerable<string>("privilegeIds", privilegeIds);
            List<Privilege> allPrivileges = this.GetAllPrivileges();

            if (allPrivileges != null)
            {
                // Requested Ids that are not found are simply absent: ids {A, Z} against
                // privileges {A, B} give {A}. Null comes back only when GetAllPrivileges returns
                // null; otherwise the result is a possibly empty dictionary.
                return allPrivileges.Where(x => privilegeIds.Contains(x.Id)).ToDictionary(x => x.Id, x => x);
            }

            return null;
        }

        /// <summary>
        /// Query and Returns list of all privilege names available for current user  
        /// </summary>
        public List<string> GetPrivilegeNamesOfCurrentUser()
        {
            // Requests the user's roles for the current tenant only.
            // ConsolidateTenantwisePrivileges later treats the inner map's keys as tenant Ids and
            // its lists as role Ids.
            Dictionary<string, Dictionary<string, List<string>>> stratifiedTenantRoles = ServiceLocator.Resolve<IRoleService>()
                                                                  .GetUserRolesForStratifiedTenants(UserIdentity.UserId, new[] { UserIdentity.TenantID });

            // A non-empty outer map must contain the current tenant key, because the indexer
            // throws KeyNotFoundException otherwise. A null or empty result falls back to an empty
            // map, which leads to the null return below.
            Dictionary<string, List<string>> tenantwiseRoles = stratifiedTenantRoles != null
                                                            && stratifiedTenantRoles.Count > 0
                                                         ? stratifiedTenantRoles[UserIdentity.TenantID]
                                                         : new Dictionary<string, List<string>>();
            TenantLicense tenantLicense;
            // The out parameter also yields the current tenant's license, which is later passed to
            // the post-processor. It stays null when no roles or no role privileges were found.
            Dictionary<string, Dictionary<string, RolePrivilege>> tenantwisePrivileges = ConsolidateTenantwisePrivileges(out tenantLicense, tenantwiseRoles);

            if (tenantwisePrivileges == null
                || tenantwisePrivileges.Count == 0)
            {
                // Returning here leaves any earlier RolePrivileges entry in GlobalContext in
                // place, since the removal below runs only when privileges were found.
                return null;
            }

            // Remove previous stored data from history.
            if (GlobalContext.Contains("RolePrivileges"))
            {
                // Cleared before the post-processor runs. If the post-processor fails and throws,
                // no RolePrivileges entry remains.
                GlobalContext.Remove("RolePrivileges");
            }

            // Flattened map keyed by role-privilege Id. A later tenant group overwrites an earlier
            // one for the same key.
            Dictionary<string, RolePrivilege> rolePrivileges = new Dictionary<string, RolePrivilege>();

            foreach (var tenantDetails in tenantwisePrivileges)
            {
                // ConsolidateTenantwisePrivileges returns one group, for the current tenant, so
                // this loop copies that single map entry by entry into a new dictionary.
                foreach (KeyValuePair<string, RolePrivilege> rolePrivilege in tenantwisePrivileges[tenantDetails.Key])
                {
                    if (!rolePrivileges.ContainsKey(rolePrivilege.Key))
                    {
                        rolePrivileges.Add(rolePrivilege.Key, null);
                    }

                    rolePrivileges[rolePrivilege.Key] = rolePrivilege.Value;
                }
            }

            // Runs after flattening, so the post-processor sees the final map. The same dictionary
            // instance is then stored in GlobalContext and used for the return value, so any
            // entries it adds or removes show up in both.
            IEntityPostProcessor postProcessor = ProcessorProviderFactory.GetPostProcessorProvider(PostProcessorName) as IEntityPostProcessor;

            if (postProcessor != null)
            {
                if (!postProcessor.PostFetch(null, new object[] { tenantLicense, rolePrivileges, null }))
                {
                    // A false result aborts the call with UserDetailException before anything is
                    // stored in GlobalContext.
                    throw new UserDetailException("Post Processor inserted not successfully.");
                }
            }

            // Add Role Privilege details to Global Context
            GlobalContext.Add("RolePrivileges", rolePrivileges);

            // rolePrivileges may be empty after the post-processor. Null is then returned even
            // though an empty map was stored in GlobalContext.
            if (rolePrivileges.Count > 0)
            {
                // Keys are role-privilege Ids, so a privilege granted through two roles appears
                // twice. Roles R1 and R2 both holding privilege P give [P, P].
                return rolePrivileges.Select(x => x.Value.PrivilegeId).ToList();
            }

            return null;
        }

        /// <summary>
        /// Query and Returns list of all privilege names available for specified tenant and roles 
        /// </summary>
        public List<string> GetPrivilegeNames(string tenantId, string[] roles)
        {
            // Reuses the license-filtered, datascope-filled GetPrivilegesForRoles, so it inherits
            // that method's guard on roles and its null result for a missing license.
            Dictionary<string, RolePrivilege> privileges = this.GetPrivilegesForRoles(tenantId, roles);

            if (privileges != null && privileges.Count > 0)
            {
                // One entry per role privilege, so repeated privilege Ids are possible, as in
                // GetPrivilegeNamesOfCurrentUser.
                return privileges.Select(x => x.Value.PrivilegeId).ToList();
            }

            return null;
        }

        #endregion Find Methods

        #region Manipulation methods

        /// <summary>
        /// Adds the list of privileges
        /// </summary>
        /// <param name="privileges">The user privileges.</param>
        public void AddPrivileges(List<Privilege> privileges)
        {
            // No privilege check is made here; only the list is validated before the DAL call.
            Guard.NullOrEmptyEnumerable<Privilege>("privileges", privileges);

            try
            {
                DALImplementationFactory.Resolve<IPrivilegeDAL>().AddPrivileges(privileges);
            }
            catch (DbException sqlErr)
            {
                // The DbException is rewrapped as PrivilegeException and kept as the inner
                // exception.
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                                                           "Exception while inserting privilege {0} to role. ", privileges), sqlErr);
            }
        }

        /// <summary>
        /// Adds the privilege(s) to the role.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="rolePrivilege">The role privilege.</param>
        public string AddPrivilegeToRole(string tenantIdentifier, RolePrivilege rolePrivilege)
        {
            // Authorization comes before argument validation, so an unauthorized caller is refused
            // before its input is inspected.
            if (!ServiceLocator.Resolve<IAccessControlService>().CheckPrivilege(PrivilegeConstants.AddRolePrivilege))
            {
                throw new UnauthorizedAccessException("Permission to access add privileges to role is denied.");
            }

            Guard.Null("rolePrivilege", rolePrivilege);
            // PrivilegeId and RoleId must both be present. tenantIdentifier is not validated and
            // goes to the DAL as given.
            Guard.NullOrEmpty("rolePrivilege.PrivilegeId", rolePrivilege.PrivilegeId, true);
            Guard.NullOrEmpty("rolePrivilege.RoleId", rolePrivilege.RoleId, true);

            try
            {
                IPrivilegeDAL privilegeDAL = DALImplementationFactory.Resolve<IPrivilegeDAL>();

                // Checked before inserting, so an existing privilege-role pair is reported as an
                // error rather than added again.
                if (privilegeDAL.CheckDuplicateRolePrivilege(tenantIdentifier, rolePrivilege))
                {
                    // DataException does not derive from DbException, so it escapes the catch
                    // below and reaches the caller unwrapped.
                    throw new DataException(string.Format(CultureInfo.InvariantCulture, "Privilege {0} is already available for Role {1}.",
                        rolePrivilege.PrivilegeId, rolePrivilege.RoleId));
                }

                string result = privilegeDAL.AddPrivilegeToRole(tenantIdentifier, rolePrivilege);

                // An empty result from the DAL counts as a failed insert. On success the returned
                // string goes back to the caller.
                if (string.IsNullOrEmpty(result))
                {
                    // ArgumentException also bypasses the DbException handler and is not
                    // rewrapped.
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                        "Privilege {0} is not added to this role {1}.", rolePrivilege.PrivilegeId, rolePrivilege.RoleId));
                }

                return result;
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while inserting privilege {0} to role {1}. ", rolePrivilege.PrivilegeId, rolePrivilege.RoleId), sqlErr);
            }
        }

        /// <summary>
        /// Adds the privileges to role.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="rolePrivileges">A detail of Role Privileges for which addition has to be done</param>
        public void AddPrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges)
        {
            // No privilege check is made here, unlike AddPrivilegeToRole, and tenantIdentifier is
            // passed unchecked.
            Guard.NullOrEmptyEnumerable<RolePrivilege>("rolePrivileges", rolePrivileges);

            try
            {
                DALImplementationFactory.Resolve<IPrivilegeDAL>().AddPrivilegesToRole(tenantIdentifier, rolePrivileges);
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException("Exception while inserting privileges to role.", sqlErr);
            }
        }

        /// <summary>
        /// Saves the privileges to role.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="rolePrivileges">A detail of Role Privileges for which addition/updation has to be done</param>
        public void SavePrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges)
        {
            IAccessControlService accessControlService = ServiceLocator.Resolve<IAccessControlService>();

            // Saving may both add and update, so the caller needs both AddRolePrivilege and
            // UpdateRolePrivilege. Lacking either one denies the call.
            if (!accessControlService.CheckPrivilege(PrivilegeConstants.AddRolePrivilege)
                || !accessControlService.CheckPrivilege(PrivilegeConstants.UpdateRolePrivilege))
            {
                throw new UnauthorizedAccessException("Permission to access add privileges to role is denied.");
            }

            // Unlike the add methods, a tenant identifier is required here.
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.NullOrEmptyEnumerable<RolePrivilege>("rolePrivileges", rolePrivileges);

            try
            {
                DALImplementationFactory.Resolve<IPrivilegeDAL>().SavePrivilegesToRole(tenantIdentifier, rolePrivileges);
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException("Exception while saving privileges to role.", sqlErr);
            }
        }

        #endregion Manipulation methods

        #region RolePrivilege

        /// <summary>
        /// Retrieves the privileges for roles.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        public Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers)
        {
            // Only roleIdentifiers is guarded. tenantIdentifier may be empty and is handled inside
            // ConsolidatePrivilege.
            Guard.NullOrEmptyEnumerable<string>("roleIdentifiers", roleIdentifiers);

            try
            {
                // License filtering and the post-processor run first, so datascope values are
                // fetched only for the role privileges that survive them. A null result skips the
                // fill.
                Dictionary<string, RolePrivilege> rolePrivilegeList = ConsolidatePrivilege(tenantIdentifier, roleIdentifiers);
                FillDynamicDatascope(rolePrivilegeList);

                return rolePrivilegeList;
            }
            catch (DbException sqlErr)
            {
                // The message names the tenant identifier, and the DbException is kept as the
                // inner exception.
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching role privilege details for Tenant Identifier - {0}", tenantIdentifier), sqlErr);
            }
            catch (LicenseException licenseErr)
            {
                // A LicenseException from the license lookups inside ConsolidatePrivilege is
                // rewrapped with the same message.
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching role privilege details for Tenant Identifier - {0}", tenantIdentifier), licenseErr);
            }
        }

        /// <summary>
        /// Fetches role privileges for every tenant key and role Id in tenantwiseRoles. It keeps
        /// those whose PrivilegeId is in the current tenant's license and regroups them all under
        /// the current tenant Id. With current tenant C and license keys {P1}, role privileges RP1
        /// (P1) and RP2 (P2) become {C: {RP1}}.
        /// </summary>
        private static Dictionary<string, Dictionary<string, RolePrivilege>> ConsolidateTenantwisePrivileges(out TenantLicense tenantLicense, Dictionary<string, List<string>> tenantwiseRoles)
        {
            // Assigned first, so the out parameter is defined on every return path. It stays null
            // unless role privileges were found.
            tenantLicense = null;

            // Role lists of all groups are flattened into one array. Duplicates across groups are
            // kept and passed to the DAL as is.
            string[] roleIds = tenantwiseRoles.SelectMany(x => x.Value).ToArray();

            if (roleIds.Length == 0)
            {
                // No roles means no query and no license lookup.
                return null;
            }

            // The group keys are passed as the tenant list, and the flattened roles as the role
            // list.
            Dictionary<string, Dictionary<string, RolePrivilege>> tenantwisePrivileges = DALImplementationFactory
                                                                                        .Resolve<IPrivilegeDAL>()
                                        .GetPrivilegesForRolesForTenants(tenantwiseRoles.Keys.ToArray(), roleIds);

            if (tenantwisePrivileges != null && tenantwisePrivileges.Count > 0)
            {
                ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();

                string currentTenantId = UserIdentity.TenantID;
                // The license comes from the tenant in UserIdentity, whichever tenants were
                // queried. Unlike ConsolidatePrivilege, there is no fallback to an inactive
                // license.
                tenantLicense = licenseService.GetTenantLicense(currentTenantId);

                List<string> licensePrivilegeDetails = null;

                if (tenantLicense != null && tenantLicense.LicensePrivilegeDetails != null)
                {
                    licensePrivilegeDetails = tenantLicense.LicensePrivilegeDetails.Keys.ToList();

                    // Every tenant's role privileges are flattened and matched against the license
                    // keys. The query is lazy and runs at the ToDictionary call below.
                    IEnumerable<RolePrivilege> rolePrivilegeList = tenantwisePrivileges.SelectMany(x => x.Value.Values)
                                                                     .Where(x => licensePrivilegeDetails.Contains(x.PrivilegeId));

                    Dictionary<string, Dictionary<string, RolePrivilege>> consolidatedTenantwisePrivileges = new Dictionary<string, Dictionary<string, RolePrivilege>>
                    { { currentTenantId, new Dictionary<string, RolePrivilege>() } };

                    // Entries are re-keyed by RolePrivilege.Id, and ToDictionary throws
                    // ArgumentException if two filtered entries share an Id. The empty map from
                    // the initializer is replaced.
                    consolidatedTenantwisePrivileges[currentTenantId] = rolePrivilegeList.ToDictionary(x => x.Id, y => y);

                    return consolidatedTenantwisePrivileges;
                }
            }

            // Null is returned both when the DAL found nothing and when the tenant has no license
            // or license details.
            return null;
        }

        /// <summary>
        /// Fetches role privileges for the roles, filters them by the license's privilege keys, and
        /// lets the post-processor accept or reject the result. Returns null when nothing was found
        /// or no license with details exists.
        /// </summary>
        private static Dictionary<string, RolePrivilege> ConsolidatePrivilege(string tenantId, string[] roleIdentifiers)
        {
            // The DAL receives tenantId as passed, even when empty. Only the license lookup below
            // substitutes the current tenant.
            Dictionary<string, RolePrivilege> rolePrivilegeList = DALImplementationFactory.Resolve<IPrivilegeDAL>().GetPrivilegesForRoles(tenantId, roleIdentifiers);

            if (rolePrivilegeList != null && rolePrivilegeList.Count > 0)
            {
                ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();

                if (string.IsNullOrEmpty(tenantId))
                {
                    // An empty or null tenantId means the current user's tenant for licensing.
                    tenantId = UserIdentity.TenantID;
                }

                TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId);

                if (tenantLicense == null)
                {
                    // Falls back to the inactive license when no active one is found. Role
                    // privileges of such a tenant are still filtered against its privilege list
                    // rather than all dropped.
                    tenantLicense = licenseService.GetInActiveTenantLicense(tenantId);
                }

                if (tenantLicense != null && tenantLicense.LicensePrivilegeDetails != null)
                {
                    var licensePrivilegeDetails = tenantLicense.LicensePrivilegeDetails.Keys;

                    // Original keys are kept. {k1: RP(P1), k2: RP(P2)} with license keys {P1}
                    // leaves {k1: RP(P1)}.
                    Dictionary<string, RolePrivilege> rolePrivilegeTarget = rolePrivilegeList
                                                                            .Where(x => licensePrivilegeDetails.Contains(x.Value.PrivilegeId))
                                                                            .ToDictionary(x => x.Key, y => y.Value);

                    // Same contract as in GetPrivilegeNamesOfCurrentUser: the license, the
                    // filtered map and null are passed in that order, and false aborts with
                    // UserDetailException.
                    IEntityPostProcessor postProcessor = ProcessorProviderFactory.GetPostProcessorProvider(PostProcessorName) as IEntityPostProcessor;

                    if (postProcessor != null)
                    {
                        if (!postProcessor.PostFetch(null, new object[] { tenantLicense, rolePrivilegeTarget, null }))
                        {
                            throw new UserDetailException("Post Processor inserted not successfully.");
                        }
                    }

                    // Returned only after the post-processor accepted it, and it is the same
                    // instance the post-processor received.
                    return rolePrivilegeTarget;
                }
            }

            return null;
        }

        /// <summary>
        /// Method to Fill the Dynamic DataScope List of Role Privileges
        /// </summary>
        /// <param name="rolePrivilegeList">List of Rolw Privileges</param>
        private static void FillDynamicDatascope(Dictionary<string, RolePrivilege> rolePrivilegeList)
        {
            // The DAL is resolved before the emptiness check, so it is resolved even when there is
            // nothing to fill.
            IPrivilegeDAL privilegeDal = DALImplementationFactory.Resolve<IPrivilegeDAL>();

            // Processing Dynamic Datascope Values
            if (rolePrivilegeList != null && rolePrivilegeList.Count > 0)
            {
                // Getting RolePrivilege Ids
                string[] rolePrivilegeIds = rolePrivilegeList.Keys.ToArray();

                // One batch query covers all keys. The result maps a role-privilege Id to its
                // datascope values.
                Dictionary<string, Dictionary<string, DynamicDatascopeValue>> dynamicDatascopeValues = privilegeDal.GetDynamicDatascopeValues(rolePrivilegeIds);

                if (dynamicDatascopeValues != null && dynamicDatascopeValues.Count > 0)
                {
                    foreach (RolePrivilege roleprivilege in rolePrivilegeList.Values)
                    {
                        // The lookup uses RolePrivilege.Id while the query used the dictionary
                        // keys, so the fill relies on the two being the same. Role privileges
                        // without an entry keep their current DynamicDatascopeValues.
                        if (dynamicDatascopeValues.ContainsKey(roleprivilege.Id))
                        {
                            roleprivilege.DynamicDatascopeValues = dynamicDatascopeValues[roleprivilege.Id];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the privileges for roles.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        /// <param name="privilegeIdentifier">The privilege identifier.</param>
        public Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers, string privilegeIdentifier)
        {
            // Requires tenantIdentifier, unlike the two-argument overload. It skips license
            // filtering and the post-processor, returning the DAL result with datascope values
            // attached.
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.NullOrEmptyEnumerable<string>("roleIdentifiers", roleIdentifiers);

            Dictionary<string, RolePrivilege> rolePrivilegeList = null;

            try
            {
                IPrivilegeDAL privilegeDal = DALImplementationFactory.Resolve<IPrivilegeDAL>();

                // privilegeIdentifier is not validated and goes straight to the DAL.
                rolePrivilegeList = privilegeDal.GetPrivilegesForRoles(tenantIdentifier, roleIdentifiers, privilegeIdentifier);

                // Processing Dynamic Datascope Values
                if (rolePrivilegeList != null && rolePrivilegeList.Count > 0)
                {
                    // Getting RolePrivilege Ids
                    string[] rolePrivilegeIds = rolePrivilegeList.Keys.ToArray();

                    // Same batch fill as FillDynamicDatascope, written inline. The objects in the
                    // returned dictionary are modified in place.
                    Dictionary<string, Dictionary<string, DynamicDatascopeValue>> dynamicDatascopeValues = privilegeDal.GetDynamicDatascopeValues(rolePrivilegeIds);

                    if (dynamicDatascopeValues != null && dynamicDatascopeValues.Count > 0)
                    {
                        foreach (RolePrivilege roleprivilege in rolePrivilegeList.Values)
                        {
                            if (dynamicDatascopeValues.ContainsKey(roleprivilege.Id))
                            {
                                roleprivilege.DynamicDatascopeValues = dynamicDatascopeValues[roleprivilege.Id];
                            }
                        }
                    }
                }

                return rolePrivilegeList;
            }
            catch (DbException sqlErr)
            {
                // The message names both the tenant and the privilege identifier.
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching role privilege details for " + "Tenant Identifier : {0}, Privilege Identifier : {1} ", tenantIdentifier, privilegeIdentifier), sqlErr);
            }
        }

        /// <summary>
        /// Retrieves the privileges for roles.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="roleIds">The role identifiers.</param>
        /// <param name="privilegeIds">The privilege identifiers.</param>
        public Dictionary<string, RolePrivilege> GetPrivilegesForRolesAndPrivileges(string tenantId, string[] roleIds, string[] privilegeIds)
        {
            // All three arguments are required. As in the three-argument GetPrivilegesForRoles,
            // results are not checked against the license.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmptyEnumerable<string>("roleIds", roleIds);
            Guard.NullOrEmptyEnumerable<string>("privilegeIds", privilegeIds);

            Dictionary<string, RolePrivilege> rolePrivilegeList = null;

            try
            {
                IPrivilegeDAL privilegeDal = DALImplementationFactory.Resolve<IPrivilegeDAL>();

                rolePrivilegeList = privilegeDal.GetPrivilegesForRolesAndPrivileges(tenantId, roleIds, privilegeIds);

                // Processing Dynamic Datascope Values
                if (rolePrivilegeList != null && rolePrivilegeList.Count > 0)
                {
                    // Getting RolePrivilege Ids
                    string[] rolePrivilegeIds = rolePrivilegeList.Keys.ToArray();

                    // Datascope values are loaded in one call and attached only to role privileges
                    // that have an entry.
                    Dictionary<string, Dictionary<string, DynamicDatascopeValue>> dynamicDatascopeValues = privilegeDal.GetDynamicDatascopeValues(rolePrivilegeIds);

                    if (dynamicDatascopeValues != null && dynamicDatascopeValues.Count > 0)
                    {
                        foreach (RolePrivilege roleprivilege in rolePrivilegeList.Values)
                        {
                            if (dynamicDatascopeValues.ContainsKey(roleprivilege.Id))
                            {
                                roleprivilege.DynamicDatascopeValues = dynamicDatascopeValues[roleprivilege.Id];
                            }
                        }
                    }
                }

                return rolePrivilegeList;
            }
            catch (DbException sqlErr)
            {
                // The message names only the tenant, not the role or privilege lists.
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching role privilege details for " + "Tenant Identifier : {0} ", tenantId), sqlErr);
            }
        }

        /// <summary>
        /// Gets the role privileges for privileges.
        /// </summary>
        /// <param name="privilegeIds">The privilege ids.</param>
        public Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string tenantId, string[] privilegeIds)
        {
            // Only privilegeIds is guarded; tenantId goes to the DAL unchanged. The nested result
            // is returned without license filtering or datascope values.
            Guard.NullOrEmptyEnumerable<string>("privilegeIds", privilegeIds);

            try
            {
                Dictionary<string, Dictionary<string, RolePrivilege>> rolePrivilegeList = DALImplementationFactory.Resolve<IPrivilegeDAL>()
                                                                            .GetRolePrivilegesForPrivileges(tenantId, privilegeIds);

                return rolePrivilegeList;
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException("Exception while fetching role privilege details", sqlErr);
            }
        }

        /// <summary>
        /// Gets the role privileges for privileges.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="privilegeIds">The privilege ids.</param>
        public Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string[] tenantIds, string[] privilegeIds)
        {
            // Multi-tenant form of the same pass-through. tenantIds is not guarded.
            Guard.NullOrEmptyEnumerable<string>("privilegeIds", privilegeIds);

            try
            {
                Dictionary<string, Dictionary<string, RolePrivilege>> rolePrivilegeList = DALImplementationFactory.Resolve<IPrivilegeDAL>()
                                                                            .GetRolePrivilegesForPrivileges(tenantIds, privilegeIds);

                return rolePrivilegeList;
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException("Exception while fetching role privilege details", sqlErr);
            }
        }

        /// <summary>
        /// Retrieves the privilege count.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleIds">The role ids.</param>
        public Dictionary<string, int> GetRolePrivilegeCount(string tenantId, string[] roleIds)
        {
            // Thin pass-through: counts come straight from the DAL with no license filtering, and
            // tenantId is not guarded.
            Guard.NullOrEmptyEnumerable<string>("roleIds", roleIds);

            try
            {
                return DALImplementationFactory.Resolve<IPrivilegeDAL>().GetRolePrivilegeCount(tenantId, roleIds);
            }
            catch (DbException dbErr)
            {
                throw new PrivilegeException("Exception while getting role privileges count.", dbErr);
            }
        }

        /// <summary>
        /// Retrieves the privilege count.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="roleIds">The role ids.</param>
        public Dictionary<string, Dictionary<string, int>> GetRolePrivilegeCount(string[] tenantIds, string[] roleIds)
        {
            // Tenant-array form. The extra dictionary level in the result comes from the DAL.
            Guard.NullOrEmptyEnumerable<string>("roleIds", roleIds);

            try
            {
                return DALImplementationFactory.Resolve<IPrivilegeDAL>().GetRolePrivilegeCount(tenantIds, roleIds);
            }
            catch (DbException dbErr)
            {
                throw new PrivilegeException("Exception while getting role privileges count.", dbErr);
            }
        }

        /// <summary>
        /// Deletes the role privilege.
        /// </summary>
        /// <param name="rolePrivilegeId">The role privilege identifier.</param>
        public void DeleteRolePrivilege(string rolePrivilegeId)
        {
            // Authorization is checked before the Id is validated.
            if (!ServiceLocator.Resolve<IAccessControlService>().CheckPrivilege(PrivilegeConstants.DeleteRolePrivilege))
            {
                throw new UnauthorizedAccessException("Permission to access delete role privileges is denied.");
            }

            Guard.NullOrEmpty("rolePrivilegeId", rolePrivilegeId);

            try
            {
                // Deletes by role-privilege Id alone; no tenant is passed to the DAL.
                DALImplementationFactory.Resolve<IPrivilegeDAL>().DeleteRolePrivilege(rolePrivilegeId);
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting role privilege details - {0}",
                    rolePrivilegeId), sqlErr);
            }
        }

        /// <summary>
        /// Deletes the privileges for role.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="privilegeIds">The privilege ids.</param>
        public void DeletePrivilegesForRole(string tenantId, string roleId, string[] privilegeIds)
        {
            // Needs the same DeleteRolePrivilege permission as single deletion. roleId and
            // privilegeIds are guarded, but tenantId is not.
            if (!ServiceLocator.Resolve<IAccessControlService>().CheckPrivilege(PrivilegeConstants.DeleteRolePrivilege))
            {
                throw new UnauthorizedAccessException("Permission to access delete role privileges is denied.");
            }

            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable<string>("privilegeIds", privilegeIds);

            try
            {
                DALImplementationFactory.Resolve<IPrivilegeDAL>().DeletePrivilegesForRole(tenantId, roleId, privilegeIds);
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting role privilege details for"
                + " role Identifier - {0}, tenant Identifier - {1}", roleId, tenantId), sqlErr);
            }
        }

        /// <summary>
        /// Updates the role privilege.
        /// </summary>
        /// <param name="rolePrivilege">The role privilege.</param>
        public string UpdateRolePrivilege(RolePrivilege rolePrivilege)
        {
            // Requires UpdateRolePrivilege. The Id check below makes sure the DAL is told which
            // role privilege to update.
            if (!ServiceLocator.Resolve<IAccessControlService>().CheckPrivilege(PrivilegeConstants.UpdateRolePrivilege))
            {
                throw new UnauthorizedAccessException("Permission to access update role privileges is denied.");
            }

            Guard.Null("rolePrivilege", rolePrivilege);
            Guard.NullOrEmpty("rolePrivilege.Id", rolePrivilege.Id, true);

            try
            {
                string result = DALImplementationFactory.Resolve<IPrivilegeDAL>().UpdateRolePrivilege(rolePrivilege);

                // An empty result means nothing was updated and is raised as ArgumentException,
                // which the DbException handler does not catch.
                if (string.IsNullOrEmpty(result))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                        "Role Privilege details not updated successfully. Role Privilege Identifier : {0}", rolePrivilege.Id));
                }

                return result;
            }
            catch (DbException sqlErr)
            {
                throw new PrivilegeException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while updating role privilege details. Role Privilege Identifier : {0}", rolePrivilege.Id), sqlErr);
            }
        }

        /// <summary>
        /// Retrieves the additional privileges by ServiceIds
        /// </summary>
        /// <param name="serviceIds">The array of service Ids</param>
        public Dictionary<string, Privilege> GetPrivilegesByServiceIds(string[] serviceIds)
        {
            // Resolves services to features through the license service, then features to
            // privileges.
            Guard.NullOrEmptyEnumerable<string>("serviceIds", serviceIds);

            Dictionary<string, Privilege> privileges = null;

            try
            {
                // The result is keyed by service Id, with each service's features keyed by feature
                // Id.
                Dictionary<string, Dictionary<string, Feature>> features = ServiceLocator.Resolve<ILicenseService>().GetFeatureByServiceIds(serviceIds);

                if (features != null && features.Count > 0)
                {
                    // Feature Ids of all services are flattened, so a feature shared by two
                    // services appears twice in the array.
                    string[] featureIds = features.SelectMany(x => x.Value.Keys).ToArray();
                    // Uses the current-tenant overload. privileges stays null when no features
                    // were found.
                    privileges = this.GetPrivilegesbyFeatureIds(featureIds);
                }
            }
            catch (DbException sqlException)
            {
                throw new PrivilegeException("Exception while getting the privileges!", sqlException);
            }

            return privileges;
        }

        /// <summary>
        /// Retrieves the additional privileges by ModuleIds
        /// </summary>
        /// <param name="moduleIds">The array of Module Ids</param>
        public Dictionary<string, Privilege> GetPrivilegesbyModuleIds(string[] moduleIds)
        {
            // Module counterpart of GetPrivilegesByServiceIds; only the license service call
            // differs.
            Guard.NullOrEmptyEnumerable<string>("moduleIds", moduleIds);

            Dictionary<string, Privilege> privileges = null;

            try
            {
                Dictionary<string, Dictionary<string, Feature>> features = ServiceLocator.Resolve<ILicenseService>().GetFeatureByModuleIds(moduleIds);

                if (features != null && features.Count > 0)
                {
                    string[] featureIds = features.SelectMany(x => x.Value.Keys).ToArray();
                    // Resolved through the current-tenant overload, so configured privileges win
                    // over tenant ones on equal keys.
                    privileges = this.GetPrivilegesbyFeatureIds(featureIds);
                }
            }
            catch (DbException sqlException)
            {
                throw new PrivilegeException("Exception while getting the privileges!", sqlException);
            }

            return privileges;
        }

        /// <summary>
        /// Retrieves all the privileges associated with the role
        /// </summary>
        /// <param name="roleId">The role id</param>
        public Dictionary<string, Privilege> GetDefaultAssignablePrivilegesForRole(string roleId)
        {
            try
            {
                // No argument guard; roleId goes to the DAL as is.
                return DALImplementationFactory.Resolve<IPrivilegeDAL>().GetDefaultAssignablePrivilegesForRole(roleId);
            }
            catch (DbException dbErr)
            {
                throw new PrivilegeException("Exception while fetching privilege details.", dbErr);
            }
        }

        /// <summary>
        /// Retrieves all the privileges associated with the role based on the current user services and modules.
        /// </summary>
        /// <param name="roleId">The roleId.</param>
        public Dictionary<string, Privilege> GetCurrentUsersAssignablePrivilegesForRole(string roleId)
        {
            // Narrows assignable privileges in two stages. Services shared by the role and the
            // current user decide the feature privileges, and an admin role held by the user
            // decides the default set. The result is the key intersection of the two when both
            // exist.
            try
            {
                Dictionary<string, Privilege> defaultAssignablePrivileges = null;
                Dictionary<string, Privilege> featurePrivileges = null;
                Dictionary<string, Privilege> finalPrivileges = null;
                string adminRole = string.Empty;

                IPrivilegeDAL privilegeDAL = DALImplementationFactory.Resolve<IPrivilegeDAL>();

                ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();
                // Services come from the license service, both for the role and for the current
                // user from UserIdentity.
                Dictionary<string, Service> serviceByRole = licenseService.GetServicesByRoleId(roleId);
                Dictionary<string, Service> serviceByUser = licenseService.GetServicesByUserId(UserIdentity.UserId);

                List<string> serviceIds = null;

                if (serviceByRole != null
                    && serviceByRole.Count > 0)
                {
                    if (serviceByUser == null
                        || serviceByUser.Count == 0)
                    {
                        // A user with no services does not restrict the role's services.
                        serviceIds = serviceByRole.Keys.ToList();
                    }
                    else
                    {
                        serviceIds = new List<string>();

                        // Intersection of role and user services: role {S1, S2} and user {S2, S3}
                        // give [S2]. An empty intersection skips the feature lookup below.
                        foreach (string tempServiceId in serviceByRole.Keys)
                        {
                            if (serviceByUser.ContainsKey(tempServiceId))
                            {
                                serviceIds.Add(tempServiceId);
                            }
                        }
                    }
                }
                else if (serviceByUser != null
                    && serviceByUser.Count > 0)
                {
                    // When the role has no services, the user's services are used alone.
                    serviceIds = serviceByUser.Keys.ToList();
                }

                if (serviceIds != null
                    && serviceIds.Count > 0)
                {
                    featurePrivileges = this.GetPrivilegesByServiceIds(serviceIds.ToArray());
                }

                // Product admin is checked before service admin, so a user holding both gets the
                // product admin role's defaults.
                if (UserIdentity.IsInRole("GR$Product_Admin"))
                {
                    adminRole = "GR$Product_Admin";
                }
                else if (UserIdentity.IsInRole("GR$Service_Admin"))
                {
                    adminRole = "GR$Service_Admin";
                }

                if (!string.IsNullOrEmpty(adminRole))
                {
                    // The admin role name, not the roleId argument, is the key for the default
                    // assignable privileges.
                    defaultAssignablePrivileges = privilegeDAL.GetDefaultAssignablePrivilegesForRole(adminRole);
                }

                if (defaultAssignablePrivileges != null
                    && defaultAssignablePrivileges.Count > 0)
                {
                    // Without feature privileges, the admin defaults are used unfiltered.
                    if (featurePrivileges == null
                            || featurePrivileges.Count == 0)
                    {
                        finalPrivileges = defaultAssignablePrivileges;
                    }
                    else
                    {
                        finalPrivileges = new Dictionary<string, Privilege>();
                        foreach (KeyValuePair<string, Privilege> tempKey in defaultAssignablePrivileges)
                        {
                            // Only defaults that are also feature privileges are kept: defaults
                            // {P1, P2} and feature privileges {P2, P3} give {P2}. No overlap
                            // returns an empty map rather than null.
                            if (featurePrivileges.ContainsKey(tempKey.Key))
                            {
                                finalPrivileges.Add(tempKey.Key, tempKey.Value);
                            }
                        }
                    }
                }
                else if (featurePrivileges != null && featurePrivileges.Count > 0)
                {
                    // Non-admin users, or admins without defaults, get the feature privileges
                    // alone. With neither set, null is returned.
                    finalPrivileges = featurePrivileges;
                }

                return finalPrivileges;
            }
            catch (DbException dbErr)
            {
                throw new PrivilegeException("Exception while fetching privilege details.", dbErr);
            }
        }

        /// <summary>
        /// Retrieves the additional privileges by FeatureIds
        /// </summary>
        /// <param name="featureIds">The array of Feature Ids</param>
        public Dictionary<string, Privilege> GetPrivilegesbyFeatureIds(string[] featureIds)
        {
            // Merges configured privileges for the features with database privileges for the
            // current tenant, and configured entries win on equal keys.
            Guard.NullOrEmptyEnumerable<string>("featureIds", featureIds);

            Dictionary<string, Privilege> configuredPrivileges = this.configurationService.GetPrivilegeDetailsByFeatureIds(featureIds);
            Dictionary<string, Privilege> onDemandPrivileges = DALImplementationFactory.Resolve<IPrivilegeDAL>().GetPrivilegeDetailsByFeatureIds(featureIds, UserIdentity.TenantID);

            if (configuredPrivileges == null)
            {
                // Without configured privileges, the database map is returned as is, null
                // included.
                return onDemandPrivileges == null ? null : onDemandPrivileges;
            }
            else if (onDemandPrivileges != null)
            {
                // For example, configured {F1: a} and database {F1: b, F2: c} give {F1: a, F2: c}.
                configuredPrivileges = configuredPrivileges.Concat(onDemandPrivileges).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
            }

            return configuredPrivileges == null ? null : configuredPrivileges;
        }

        /// <summary>
        /// Retrieves the additional privileges by FeatureIds
        /// </summary>
        /// <param name="featureIds">The array of Feature Ids</param>
        /// <param name="tenantId">The tenant id</param>
        public Dictionary<string, Privilege> GetPrivilegesbyFeatureIds(string[] featureIds, string tenantId)
        {
            // Same merge as the one-argument overload, but for an explicit tenant that must be
            // non-empty.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmptyEnumerable<string>("featureIds", featureIds);

            Dictionary<string, Privilege> configuredPrivileges = this.configurationService.GetPrivilegeDetailsByFeatureIds(featureIds);
            Dictionary<string, Privilege> onDemandPrivileges = DALImplementationFactory.Resolve<IPrivilegeDAL>()
                                                                .GetPrivilegeDetailsByFeatureIds(featureIds, tenantId);

            if (configuredPrivileges == null)
            {
                return onDemandPrivileges == null ? null : onDemandPrivileges;
            }
            else if (onDemandPrivileges != null)
            {
                configuredPrivileges = configuredPrivileges.Concat(onDemandPrivileges).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
            }

            return configuredPrivileges == null ? null : configuredPrivileges;
        }

        /// <summary>
        /// Gets the dynamic datascope values.
        /// </summary>
        /// <param name="rolePrivilegeId">The role privilege id.</param>
        public Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId)
        {
            // The datascope methods rewrap DbException as DataAccessException rather than
            // PrivilegeException.
            Guard.NullOrEmpty("rolePrivilegeId", rolePrivilegeId);

            try
            {
                return DALImplementationFactory.Resolve<IPrivilegeDAL>().GetDynamicDatascopeValues(rolePrivilegeId);
            }
            catch (DbException dbErr)
            {
                throw new DataAccessException("Exception while fetching dynamic datascope values for given rolePrivilegeId", dbErr);
            }
        }

        /// <summary>
        /// Gets the dynamic datascope values.
        /// </summary>
        /// <param name="rolePrivilegeId">The role privilege id.</param>
        /// <param name="dataScopeId">The data scope id.</param>
        public Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId, string dataScopeId)
        {
            Guard.NullOrEmpty("rolePrivilegeId", rolePrivilegeId);
            Guard.NullOrEmpty("dataScopeId", dataScopeId);

            try
            {
                // Narrows the lookup to one data scope of the role privilege; both Ids must be
                // non-empty.
                return DALImplementationFactory.Resolve<IPrivilegeDAL>().GetDynamicDatascopeValues(rolePrivilegeId, dataScopeId);
            }
            catch (DbException dbErr)
            {
                throw new DataAccessException("Exception while fetching dynamic datascope values for given rolePrivilegeId and datascopeId", dbErr);
            }
        }

        /// <summary>
        /// Gets the dynamic datascope values.
        /// </summary>
        /// <param name="rolePrivilegeIds">The role privilege ids</param>
        public Dictionary<string, Dictionary<string, DynamicDatascopeValue>> GetDynamicDatascopeValues(string[] rolePrivilegeIds)
        {
            Guard.NullOrEmptyEnumerable<string>("rolePrivilegeIds", rolePrivilegeIds);

            try
            {
                // Public batch form of the DAL query that FillDynamicDatascope calls directly. The
                // result is keyed by role-privilege Id.
                return DALImplementationFactory.Resolve<IPrivilegeDAL>().GetDynamicDatascopeValues(rolePrivilegeIds);
            }
            catch (DbException dbErr)
            {
                throw new DataAccessException("Exception while fetching dynamic datascope values for given rolePrivilegeIds", dbErr);
            }
        }

        /// <summary>
        /// Adds the dynamic datascope value.
        /// </summary>
        /// <param name="dynamicDatascopeValue">The dynamic datascope value.</param>
        public string AddDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue)
        {
            Guard.Null("dynamicDatascopeValue", dynamicDatascopeValue);

            try
            {
                // Returns the DAL's string unchanged. Unlike the role-privilege writes, there is
                // no privilege check and no empty-result check.
                return DALImplementationFactory.Resolve<IPrivilegeDAL>().AddDynamicDatascopeValue(dynamicDatascopeValue);
            }
            catch (DbException dbErr)
            {
                throw new DataAccessException("Exception while adding dynamic datascope values.", dbErr);
            }
        }

        /// <summary>
        /// Updates the dynamic datascope value.
        /// </summary>
        /// <param name="dynamicDatascopeValue">The dynamic datascope value.</param>
        public void UpdateDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue)
        {
            Guard.Null("dynamicDatascopeValue", dynamicDatascopeValue);

            try
            {
                // There is no return value, so success is inferred from the absence of an
                // exception.
                DALImplementationFactory.Resolve<IPrivilegeDAL>().UpdateDynamicDatascopeValue(dynamicDatascopeValue);
            }
            catch (DbException dbErr)
            {
                throw new DataAccessException("Exception while updating dynamic datascope values.", dbErr);
            }
        }

        #endregion RolePrivilege
    }
}
