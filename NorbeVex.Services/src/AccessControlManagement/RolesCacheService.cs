namespace NorbeVex.Services.AccessControlManagement
{
    using NorbeVex.Library;
    using NorbeVex.Model.AccessControlManagement;
    using NorbeVex.Model.LicenseManagement;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Cache Service for Roles
    /// </summary>
    internal static class RolesCacheService
    {
        /// <summary>
        /// Get Role by Role Id from cache
        /// </summary>
        /// <param name="roleId">Role Id</param>
        /// <returns>Role</returns>
        internal static Role GetRoleForRoleIdFromCache(string roleId)
        {
            if(string.IsNullOrEmpty(roleId))
            {
                return null;
            }

            // Role keys are not upper-cased, unlike tenant and user keys, so role ids are matched
            // case-sensitively.
            var role = CelloCacheManager.GetData("Role_" + roleId) as Role;
            // The cached instance is never handed out; the caller gets a deep copy so changes to
            // it cannot leak into the shared cache.
            return CloneRole(role);
        }

        /// <summary>
        /// Update a Role in Cache
        /// </summary>
        /// <param name="role">Role</param>
        internal static void UpdateRoleInCache(Role role)
        {
            if(role == null || string.IsNullOrEmpty(role.RoleId))
            {
                return;
            }

            var key = "Role_" + role.RoleId;
            var tempRole = CloneRole(role);
            CelloCacheManager.AddToCacheWithAutoRefresh(key, tempRole);
        }

        /// <summary>
        /// Add Role to Cache
        /// </summary>
        /// <param name="role">Role</param>
        internal static void AddRoleToCache(Role role)
        {
            if (role == null || string.IsNullOrEmpty(role.RoleId))
            {
                return;
            }
            var key = "Role_" + role.RoleId;
            
            // Clone role details and add to cache
            var tempRole = CloneRole(role);
            // The copy, not the caller's object, is stored, so later edits by the caller do not
            // alter the cache.
            CelloCacheManager.AddToCacheWithAutoRefresh(key, tempRole);

            // If role is Global role, add Role in Global Role collections else add it in Tenant roles
            if (string.IsNullOrEmpty(role.TenantId))
            {
                // These helpers may clone and store the role again under the same key, so the
                // entry written above is overwritten with an equal copy.
                AddRoleToGlobalRoleCache(role);
            }
            else
            {
                AddRoleTenantRoleCache(role.TenantId, role);
            }            
        }
        
        /// <summary>
        /// Delete Role in Cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="roleId">Role Id</param>
        internal static void DeleteRoleFromCache(string tenantId, string roleId)
        {
            if(string.IsNullOrEmpty(roleId))
            {
                return;
            }
            var key = "Role_" + roleId;
            // Only the role entry is removed; its id stays in any global or tenant id list, which
            // makes the next list read return null and so triggers a reload.
            CelloCacheManager.RemoveFromCache(key);
        }

        /// <summary>
        /// Delete Global Roles from cache
        /// </summary>
        internal static void DeleteGlobalRoleDetailsFromCache()
        {
            // Removing the id list leaves each "Role_" entry cached; they stay reachable by role
            // id.
            CelloCacheManager.RemoveFromCache("GlobalRoles");
        }

        /// <summary>
        /// Get Global Role Details from cache
        /// </summary>
        /// <returns>List of Global Roles</returns>
        internal static List<Role> GetGlobalRoleDetailsFromCache()
        {
            var roleIds = CelloCacheManager.GetData("GlobalRoles") as List<string>;
            if (roleIds != null && roleIds.Count > 0)
            {
                var roles = new List<Role>();
                foreach (var roleId in roleIds)
                {
                    var role = GetRoleForRoleIdFromCache(roleId);
                    if (role != null)
                    {
                        roles.Add(role);
                    }
                }
                // A missing role entry makes the whole list unusable: returning null rather than a
                // partial list tells the caller to rebuild the global roles instead of trusting an
                // incomplete set.
                if (roles.Count != roleIds.Count)
                {
                    return null;
                }
                return roles;
            }
            return null;
        }

        /// <summary>
        /// Add Global Roles to Cache
        /// </summary>
        /// <param name="globalRoles">List of Global Roles</param>
        internal static void AddGlobalRolesToCache(List<Role> globalRoles)
        {
            if (globalRoles == null || globalRoles.Count == 0)
            {
                return;
            }

            // The existing id list is merged with the new roles, so ids already cached are kept
            // and duplicates are skipped.
            var roleIds = CelloCacheManager.GetData("GlobalRoles") as List<string>;
            if (roleIds == null)
            {
                roleIds = new List<string>();
            }

            foreach (var role in globalRoles)
            {
                // Every role is re-cached, as for tenant roles, so a "Role_" entry removed while
                // its id stayed listed comes back; the id is added to the list only once.
                var tempRole = CloneRole(role);
                CelloCacheManager.AddToCacheWithAutoRefresh("Role_" + role.RoleId, tempRole);
                if (!roleIds.Contains(role.RoleId))
                {
                    roleIds.Add(role.RoleId);
                }
            }
            // The list is written back even when nothing new was added, which refreshes the stored
            // entry.
            CelloCacheManager.AddToCacheWithAutoRefresh("GlobalRoles", roleIds);
        }

        /// <summary>
        /// Add Role to Global Role cache
        /// </summary>
        /// <param name="role">Role</param>
        internal static void AddRoleToGlobalRoleCache(Role role)
        {
            var roleIds = CelloCacheManager.GetData("GlobalRoles") as List<string>;
            // With no id list cached, a list of this one role would pass for all global roles, so
            // the next list read is left to load the whole list.
            if (roleIds == null)
            {
                return;
            }
            // The role body is written only for a new id; an existing global role's cached copy is
            // left as it was.
            if (!roleIds.Contains(role.RoleId))
            {
                roleIds.Add(role.RoleId);
                var tempRole = CloneRole(role);
                CelloCacheManager.AddToCacheWithAutoRefresh("Role_" + role.RoleId, tempRole);
            }
            CelloCacheManager.AddToCacheWithAutoRefresh("GlobalRoles", roleIds);
        }

        /// <summary>
        /// Get Tenant Role Details from Cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>List of Roles</returns>
        internal static List<Role> GetTenantRoleDetailsFromCache(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }
            // Tenant keys are upper-cased with the invariant culture, so "abc" and "ABC" share one
            // entry; every reader, writer and remover of this key must apply the same casing or
            // they will miss each other.
            var roleIds = CelloCacheManager.GetData(("TenantRole_" + tenantId).ToUpperInvariant()) as List<string>;
            if (roleIds != null && roleIds.Count > 0)
            {
                var roles = new List<Role>();
                foreach (var roleId in roleIds)
                {
                    var role = GetRoleForRoleIdFromCache(roleId);
                    if (role != null)
                    {
                        roles.Add(role);
                    }
                }
                // Any role id whose "Role_" entry has expired or been removed makes the tenant
                // list incomplete, so null is returned to force a reload rather than handing back
                // fewer roles than the tenant has.
                if (roles.Count != roleIds.Count)
                {
                    return null;
                }
                return roles;
            }
            return null;
        }

        /// <summary>
        /// Add TenantRoles to Cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="tenantRoles">List of Tenant Roles</param>
        internal static void AddTenantRolesToCache(string tenantId, List<Role> tenantRoles)
        {
            if (string.IsNullOrEmpty(tenantId) || tenantRoles == null || tenantRoles.Count == 0)
            {
                return;
            }
            foreach (var role in tenantRoles)
            {
                var tempRole = CloneRole(role);
                CelloCacheManager.AddToCacheWithAutoRefresh("Role_" + role.RoleId, tempRole);
            }

            // Unlike the global list, this replaces the tenant's id list outright rather than
            // merging with what is cached, so roles missing from tenantRoles drop out of the
            // tenant list.
            var roleIds = new List<string>(tenantRoles.Select(x => x.RoleId));
            CelloCacheManager.AddToCacheWithAutoRefresh(("TenantRole_" + tenantId).ToUpperInvariant(), roleIds);
        }

        /// <summary>
        /// Add Role to Tenant Role cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="role">Role</param>
        internal static void AddRoleTenantRoleCache(string tenantId, Role role)
        {
            if (string.IsNullOrEmpty(tenantId) || role == null || string.IsNullOrEmpty(role.RoleId))
            {
                return;
            }
            var tempRole = CloneRole(role);
            // The role body is always overwritten here, so an update of an existing tenant role
            // takes effect, while its id is added to the list only once.
            CelloCacheManager.AddToCacheWithAutoRefresh("Role_" + role.RoleId, tempRole);
            var key = ("TenantRole_" + tenantId).ToUpperInvariant();
            var roleIds = CelloCacheManager.GetData(key) as List<string>;
            // As for global roles, a missing id list is not started with this one role.
            if (roleIds == null)
            {
                return;
            }
            if (!roleIds.Contains(role.RoleId))
            {
                roleIds.Add(role.RoleId);
            }
            // The read-modify-write of the id list is not locked, so two concurrent adds for one
            // tenant can each write a list lacking the other's id.
            CelloCacheManager.AddToCacheWithAutoRefresh(key, roleIds);
        }

        /// <summary>
        /// Delete Tenant Roles from Cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        internal static void DeleteTenantRolesFromCache(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
            {
                return;
            }
            CelloCacheManager.RemoveFromCache(("TenantRole_" + tenantId).ToUpperInvariant());
        }

        /// <summary>
        /// Add User Roles to Cache
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="roleIds">Role Id List</param>
        internal static void AddUserRolesToCache(string userId, string[] roleIds)
        {
            // An empty role array is not cached at all, so a user with no roles leaves any earlier
            // entry in place.
            if(roleIds == null || roleIds.Length == 0 || string.IsNullOrEmpty(userId))
            {
                return;
            }

            // The array is copied into a new list so later changes to the caller's array do not
            // reach the cached value.
            CelloCacheManager.AddToCacheWithAutoRefresh(("UserRole_" + userId).ToUpperInvariant(), roleIds.ToList()); 
        }

        /// <summary>
        /// Delete User Roles from Cache
        /// </summary>
        /// <param name="userId">User Id</param>
        internal static void DeleteUserRolesFromCache(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }
            CelloCacheManager.RemoveFromCache(("UserRole_" + userId).ToUpperInvariant());
        }

        /// <summary>
        /// Clones the role.
        /// </summary>
        /// <param name="sourceRole">The source role.</param>
        /// <returns>
        /// Returns cloned role
        /// </returns>
        /// <since>12.2.0.1</since>
        private static Role CloneRole(Role sourceRole)
        {
            // Null in gives null out, so cache misses pass straight through
            // GetRoleForRoleIdFromCache.
            if(sourceRole == null)
            {
                return null;
            }

            // Null Services stays null rather than becoming an empty dictionary, so callers can
            // still tell "not loaded" from "no services".
            Dictionary<string, Service> services = null;
            if (sourceRole.Services != null)
            {
                services = new Dictionary<string, Service>();
                foreach (var entry in sourceRole.Services)
                {
                    // Each service is cloned down through modules, features and usages, so no
                    // mutable dictionary is shared with the cache.
                    services.Add(entry.Key, CloneService(entry.Value));
                }
            }

            return new Role()
            {
                CreatedBy = sourceRole.CreatedBy,
                CreatedOn = sourceRole.CreatedOn,
                Description = sourceRole.Description,
                IsGlobal = sourceRole.IsGlobal,
                RoleId = sourceRole.RoleId,
                RoleName = sourceRole.RoleName,
                Services = services,
                Status = sourceRole.Status,
                TenantId = sourceRole.TenantId,
                UpdatedBy = sourceRole.UpdatedBy,
                UpdatedOn = sourceRole.UpdatedOn
            };
        }

        /// <summary>
        /// Clones the feature.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>
        /// Cloned Feature
        /// </returns>
        /// <since>12.2.0.1</since>
        private static Feature CloneFeature(Feature feature)
        {
            if(feature == null)
            {
                return null;
            }

            return new Feature()
            {
                CreatedBy = feature.CreatedBy,
                CreatedOn = feature.CreatedOn ,
                FeatureCode = feature.FeatureCode,
                FeatureModuleCode = feature.FeatureModuleCode ,
                FeatureName = feature.FeatureName,
                Status = feature.Status,
                UpdatedBy = feature.UpdatedBy,
                UpdatedOn = feature.UpdatedOn,
            };
        }

        /// <summary>
        /// Clones the service.
        /// </summary>
        /// <param name="sourceService">The source service.</param>
        /// <returns>
        /// cloned service
        /// </returns>
        /// <since>12.2.0.1</since>
        private static Service CloneService(Service sourceService)
        {
            if(sourceService == null)
            {
                return null;
            }

            // Features attached directly to the service are cloned separately from those under
            // each module, so the two sets stay independent copies.
            Dictionary<string, Feature> featureDetails = null;
            if (sourceService.FeatureDetails != null)
            {
                featureDetails = new Dictionary<string, Feature>();
                foreach (var fkV in sourceService.FeatureDetails)
                {
                    // Keys are copied as they are; a null value stays null because CloneFeature
                    // returns null for it.
                    featureDetails.Add(fkV.Key, CloneFeature(fkV.Value));
                }
            }

            Dictionary<string, Module> moduleDetails = null;
            if (sourceService.ModuleDetails != null)
            {
                moduleDetails = new Dictionary<string, Module>();
                foreach (var mkV in sourceService.ModuleDetails)
                {
                    moduleDetails.Add(mkV.Key, CloneModule(mkV.Value));
                }
            }

            return new Service()
            {
                ServiceCode = sourceService.ServiceCode,
                ServiceDescription = sourceService.ServiceDescription ,
                ServiceName = sourceService.ServiceName,
                CreatedBy = sourceService.CreatedBy,
                CreatedOn = sourceService.CreatedOn,
                FeatureDetails = featureDetails,
                ModuleDetails = moduleDetails,
                Status = sourceService.Status,
                UpdatedBy = sourceService.UpdatedBy,
                UpdatedOn = sourceService.UpdatedOn
            };
        }

        /// <summary>
        /// Clones the module.
        /// </summary>
        /// <param name="sourceModule">The source module.</param>
        /// <returns>
        /// cloned module
        /// </returns>
        /// <since>12.2.0.1</since>
        private static Module CloneModule(Module sourceModule)
        {
            if(sourceModule == null)
            {
                return null;
            }

            Dictionary<string, Feature> featureDetails = null;
            if (sourceModule.FeatureDetails != null)
            {
                featureDetails = new Dictionary<string, Feature>();
                foreach (var fkV in sourceModule.FeatureDetails)
                {
                    featureDetails.Add(fkV.Key, CloneFeature(fkV.Value));
                }
            }

            Dictionary<string, Usage> usageDetails = null;
            if (sourceModule.UsageDetails != null)
            {
                usageDetails = new Dictionary<string, Usage>();
                foreach (var bkV in sourceModule.UsageDetails)
                {
                    // Usage limits are copied value by value, so changing a copy's capacity or
                    // over-usage flag never changes the cached limits.
                    usageDetails.Add(bkV.Key, CloneUsage(bkV.Value));
                }
            }

            return new Module()
            {
                CreatedBy = sourceModule.CreatedBy,
                CreatedOn = sourceModule.CreatedOn,
                FeatureDetails = featureDetails,
                ModuleCode = sourceModule.ModuleCode,
                ModuleName = sourceModule.ModuleName,
                Description = sourceModule.Description,
                ModuleValidityStart = sourceModule.ModuleValidityStart,
                ModuleValidityEnd = sourceModule.ModuleValidityEnd,
                ServiceCode = sourceModule.ServiceCode,
                Status = sourceModule.Status,
                UpdatedBy = sourceModule.UpdatedBy,
                UpdatedOn = sourceModule.UpdatedOn,
                UsageDetails = usageDetails,
            };
        }

        /// <summary>
        /// Clones the usage.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <returns>
        /// cloned usage
        /// </returns>
        /// <since>12.2.0.1</since>
        private static Usage CloneUsage(Usage usage)
        {
            if(usage == null)
            {
                return null;
            }

            return new Usage()
            {
                AllowOverUsage = usage.AllowOverUsage,
                CreatedBy = usage.CreatedBy,
                CreatedOn = usage.CreatedOn ,
                MaximumCapacityUsage = usage.MaximumCapacityUsage ,
                MinimumCapacityUsage = usage.MinimumCapacityUsage,
                Status = usage.Status,
                UpdatedBy = usage.UpdatedBy,
                UpdatedOn = usage.UpdatedOn ,
                UsageCode = usage.UsageCode,
                UsageModuleCode = usage.UsageModuleCode ,
                UsageName = usage.UsageName,
                UsageTypeCode = usage.UsageTypeCode,
                UsageTypeName = usage.UsageTypeName
            };
        }
    }
}
