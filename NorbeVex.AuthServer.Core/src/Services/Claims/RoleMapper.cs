using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Contracts.Claims;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Services.Claims
{
    /// <summary>
    /// Maps incoming role names to tenant-specific names using the tenant's RoleMaps setting, a
    /// JSON object from source role to target role.
    /// </summary>
    public class RoleMapper : IRoleMapper
    {
        readonly IClientSettingsService _settingsService;

        public RoleMapper()
        {
            // The settings service is resolved once, when the mapper is built.
            _settingsService = ServiceLocator.Resolve<IClientSettingsService>();
        }

        /// <summary>
        /// null or unmodified incoming parameter means either no transformation is required or error in transformation
        /// </summary>
        /// <param name="SourceClaim"></param>
        /// <returns></returns>
        public Claim MapClaim(Claim SourceClaim)
        {
            // Returns null for a missing claim or an empty value, meaning there is nothing to map.
            if (SourceClaim == null || string.IsNullOrEmpty(SourceClaim.Value))
            {
                return null;
            }

            // A comma-separated claim value is treated as several roles. Parts are not trimmed, so
            // "a, b" yields " b".
            var rawRoles = SourceClaim.Value.Contains(',') ? SourceClaim.Value.Split(',').ToList() : new List<string> { SourceClaim.Value };

            // The tenant comes from the current user's identity, so the result depends on the
            // request context.
            var coreSettings = _settingsService.Get(UserIdentity.TenantID);

            if (coreSettings == null || !coreSettings.ContainsKey(SettingAttributeConstants.RoleMaps))
            {
                // no role maps configured, hence return the current source claim
                return SourceClaim;
            }

            var roleMaps = JsonSerializerFactory.DeserializeFromString<Dictionary<string, string>>(coreSettings[SettingAttributeConstants.RoleMaps]);

            if (roleMaps == null || roleMaps.Count < 1)
            {
                // no role maps configured, hence return the current source claim
                return SourceClaim;
            }

            var mappedRoleMap = new List<string>();

            foreach (var roleMap in roleMaps)
            {
                // Keys match case-insensitively, for example "Admin" matches the key "admin". The
                // output order follows the map order, not the claim order.
                if (rawRoles.Contains(roleMap.Key, System.StringComparer.OrdinalIgnoreCase))
                {
                    // Several source roles that map to the same target add that target once per
                    // match, so duplicates are possible.
                    mappedRoleMap.Add(roleMap.Value);
                }
            }

            if (mappedRoleMap.Count < 1)
            {
                // source and map does not have any match hence return the same source claim and 
                // policy decision will be made based on the source claim
                return SourceClaim;
            }

            // All mapped roles are joined back into a single comma-separated role claim, matching
            // the input format.
            return new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", string.Join(",", mappedRoleMap));
        }

        /// <summary>
        /// Same mapping as MapClaim, but on a list. It returns the same list instance whenever
        /// nothing maps.
        /// </summary>
        public List<string> MapRoles(List<string> sourceRoles)
        {
            var coreSettings = _settingsService.Get(UserIdentity.TenantID);

            if (coreSettings == null || !coreSettings.ContainsKey(SettingAttributeConstants.RoleMaps))
            {
                // no role maps configured, hence return the current source claim
                return sourceRoles;
            }

            var roleMaps = JsonSerializerFactory.DeserializeFromString<Dictionary<string, string>>(coreSettings[SettingAttributeConstants.RoleMaps]);

            if (roleMaps == null || roleMaps.Count < 1)
            {
                // no role maps configured, hence return the current source claim
                return sourceRoles;
            }

            var mappedRoleMap = new List<string>();

            foreach (var roleMap in roleMaps)
            {
                // A null sourceRoles list makes this Contains call throw once a role map exists.
                if (sourceRoles.Contains(roleMap.Key, System.StringComparer.OrdinalIgnoreCase))
                {
                    mappedRoleMap.Add(roleMap.Value);
                }
            }

            if (mappedRoleMap.Count < 1)
            {
                // source and map does not have any match hence return the same source claim and 
                // policy decision will be made based on the source claim
                return sourceRoles;
            }

            return mappedRoleMap;
        }
    }
}
