using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Model;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.SettingsManagement;

namespace NorbeVex.ServiceProxies.TenantManagement
{
    /// <summary>
    /// The tenant save steps the tenant screen's ManageTenant calls, each answering an
    /// IdentityResponse, done through the tenant, licence and tenant settings services. A duplicate
    /// tenant code, user name or URL ends in a TenantException with its ErroCodes code.
    /// </summary>
    public static partial class TenantProxy
    {
        private const string TenantGroupSetting = "TenantGroup";
        private const string TenantGroupRoleSetting = "TenantGroupRole";

        /// <summary>
        /// Provisions the tenant with its licence; the result is the new tenant's code.
        /// </summary>
        public static IdentityResponse<string> AddTenant(Tenant tenant, TenantLicense tenantLicense, string userId, string tenantId)
        {
            return Respond(() => ProvisionTenant(tenant, tenantLicense));
        }

        /// <summary>
        /// Saves the tenant's details with its current licence.
        /// </summary>
        public static IdentityResponse<string> UpdateTenant(Tenant tenant, string userId, string tenantId)
        {
            return Respond(() => UpdateTenantInfo(tenant, GetCurrentLicense(tenant.TenantDetails.TenantCode)));
        }

        /// <summary>
        /// A licence changed on the tenant screen (ManageTenant) is saved with the tenant, which
        /// keeps the former one in the licence history; an internal change updates the current one.
        /// </summary>
        public static IdentityResponse<string> AssignNewLicenseToTenant(TenantLicense tenantLicense, string userId, string tenantId, string maintainLicenseHistory)
        {
            if (maintainLicenseHistory == NorbeVex.Library.Constants.TenantLicenseHistoryConstants.Internal)
            {
                return Respond(() => LicenseProxy.UpdateTenantLicense(tenantLicense));
            }

            return Respond(() => UpdateTenantInfo(GetTenantInfo(tenantLicense.TenantId), tenantLicense));
        }

        public static IdentityResponse<string> AddTenantProperties(TenantProperty tenantProperty, string userId, string tenantId)
        {
            return Respond(() => SetTenantSetting(tenantProperty.TenantId, tenantProperty.Name, tenantProperty.Value));
        }

        /// <summary>
        /// Sets the maximum of each chosen usage of the tenant's licence (a count of 0 leaves it).
        /// </summary>
        public static IdentityResponse<string> AssignCapacitiesForTenant(List<LicenseCapacity> capacities, string capacityTenantId, string userId, string tenantId)
        {
            return Respond(() =>
            {
                TenantLicense license = GetCurrentLicense(capacityTenantId);
                foreach (LicenseCapacity capacity in capacities.Where(c => c.Count > 0))
                {
                    Usage usage;
                    if (license.LicenseUsageDetails == null || !license.LicenseUsageDetails.TryGetValue(capacity.CapacityPackId, out usage))
                    {
                        throw new ArgumentException("The tenant's licence has no usage " + capacity.CapacityPackId);
                    }

                    usage.MaximumCapacityUsage = capacity.Count;
                }

                return LicenseProxy.UpdateTenantLicense(license);
            });
        }

        public static TenantUserGroup GetDefaultTenantGroupByTenant(string tenantId)
        {
            string groupId = GetTenantSetting(tenantId, TenantGroupSetting);
            return string.IsNullOrEmpty(groupId) ? null : new TenantUserGroup { TenantId = tenantId, GroupId = groupId };
        }

        public static bool AssociateTenantGroup(string tenantId, string groupId, string userId)
        {
            SetTenantSetting(tenantId, TenantGroupSetting, groupId);
            return true;
        }

        /// <summary>
        /// Gives the tenant's group the tenant admin role of the tenant's users.
        /// </summary>
        public static void AssociateDefaultPrivilegeRole(string tenantId, string groupId, string userId)
        {
            SetTenantSetting(tenantId, TenantGroupRoleSetting, TenantUserAssociationConstants.Admin);
        }

        /// <summary>
        /// Saves the tenant's first web page as its website.
        /// </summary>
        public static System.Threading.Tasks.Task AddTenantWebsiteAsync(string tenantId, string[] websites)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                Tenant tenant = GetTenantInfo(tenantId);
                tenant.TenantDetails.Website = websites[0];
                UpdateTenantInfo(tenant, GetCurrentLicense(tenantId));
            });
        }

        private static TenantLicense GetCurrentLicense(string tenantId)
        {
            return LicenseProxy.GetTenantLicense(tenantId) ?? LicenseProxy.GetInActiveTenantLicense(tenantId);
        }

        private static string GetTenantSetting(string tenantId, string key)
        {
            TenantSetting setting = TenantSettingsProxy.GetTenantSettings(tenantId);
            string value = null;
            if (setting != null && setting.Setting != null && setting.Setting.Attributes != null)
            {
                setting.Setting.Attributes.TryGetValue(key, out value);
            }

            return value;
        }

        private static string SetTenantSetting(string tenantId, string key, string value)
        {
            TenantSetting setting = TenantSettingsProxy.GetTenantSettings(tenantId);
            var attributes = setting != null && setting.Setting != null && setting.Setting.Attributes != null
                ? new Dictionary<string, string>(setting.Setting.Attributes) : new Dictionary<string, string>();
            attributes[key] = value;
            TenantSettingsProxy.UpdateTenantSettings(new TenantSetting { TenantID = tenantId, Setting = new Settings { Attributes = attributes } });
            return value;
        }

        private static IdentityResponse<string> Respond(Func<string> step)
        {
            try
            {
                return new IdentityResponse<string> { Status = true, ResultValue = step() };
            }
            catch (DuplicateTenantCodeException ex)
            {
                throw new TenantException(ex.Message, ex) { ErrorCode = ErroCodes.TenantAlreadyExists };
            }
            catch (DuplicateUserNameException ex)
            {
                throw new TenantException(ex.Message, ex) { ErrorCode = ErroCodes.UsernameExists };
            }
            catch (DuplicateURLException ex)
            {
                throw new TenantException(ex.Message, ex) { ErrorCode = ErroCodes.TenantDomainAlreadyExists };
            }
        }
    }
}
