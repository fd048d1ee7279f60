/*
 * Exposes license operations as static methods: license validation, package management, the
 * module, feature, usage and service catalog, role and user service assignments, tenant service
 * mappings and tenant license activation. Each method forwards to the ILicenseService
 * implementation resolved through ServiceLocator.Resolve on every call, so whatever implementation
 * is registered at that moment handles it. No state is kept between calls. Arguments, return
 * values and exceptions pass through unchanged, and no method here checks for null or empty input.
 */
using System;
using System.Collections.Generic;

using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
 

namespace NorbeVex.ServiceProxies.LicenseManagement
{
    public static class LicenseProxy
    {

        /// <summary>
        /// The bool comes straight from the service with no default added here. A failure inside
        /// the service therefore reaches the caller as an exception rather than as false.
        /// </summary>
        public static bool ValidateModuleLicense(string moduleNameAccessed, string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().ValidateModuleLicense(moduleNameAccessed, tenantId);
        }

        /// <summary>
        /// Unlike the other validators, this one returns a string rather than a bool. The proxy
        /// passes it back uninterpreted, so its meaning is set by the service. The amount is a
        /// double handed over as is, so fractional or negative values reach the service unchanged.
        /// </summary>
        public static string ValidateUsageLicense(string usageType, string usageName, double amount, string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().ValidateUsageLicense(usageType, usageName, amount, tenantId);
        }

        public static bool ValidateTenantLicense(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().ValidateTenantLicense(tenantId);
        }

        /// <summary>
        /// Insert and update both return the service's string result without inspecting it.
        /// </summary>
        public static string InsertPackage(PackageDetails licensePackageDetails)
        {
            return ServiceLocator.Resolve<ILicenseService>().InsertPackage(licensePackageDetails);
        }

        public static string UpdatePackage(PackageDetails licensePackageDetails)
        {
            return ServiceLocator.Resolve<ILicenseService>().UpdatePackage(licensePackageDetails);
        }

        /// <summary>
        /// The parameterless and tenant overloads of GetAllPackageDetails and GetAllLicensePackage
        /// are separate service calls. The proxy never filters the full result by tenant itself.
        /// </summary>
        public static Dictionary<string, PackageDetails> GetAllPackageDetails()
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAllPackageDetails();
        }

        public static Dictionary<string, PackageDetails> GetAllPackageDetails(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAllPackageDetails(tenantId);
        }

        /// <summary>
        /// Takes the same tenant id as GetAllPackageDetails(tenantId) but calls a different service
        /// method, so the two are not interchangeable at this layer.
        /// </summary>
        public static Dictionary<string, PackageDetails> GetPackageDetails(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetPackageDetails(tenantId);
        }

        public static List<LicensePackage> GetAllLicensePackage()
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAllLicensePackage();
        }

        public static List<LicensePackage> GetAllLicensePackage(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAllLicensePackage(tenantId);
        }

        public static List<LicensePackage> GetAssignableLicensePackages(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAssignableLicensePackages(tenantId);
        }

        public static TenantLicense GetTenantLicense(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetTenantLicense(tenantId);
        }

        public static TenantLicense GetInActiveTenantLicense(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetInActiveTenantLicense(tenantId);
        }

        public static List<TenantLicense> GetTenantLicenseHistory(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetTenantLicenseHistory(tenantId);
        }

        /// <summary>
        /// The result is keyed by Guid, unlike the string-keyed dictionaries elsewhere in this
        /// class; that key type comes from the service contract.
        /// </summary>
        public static Dictionary<Guid,TenantLicense> SearchTenantLicenses(TenantLicenseSearchCondition condition)
        {
            return ServiceLocator.Resolve<ILicenseService>().SearchTenantLicenses(condition);
        }

        public static PackageDetails GetPackageDetailsByPackageId(string packageId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetPackageDetailsByPackageId(packageId);
        }

        public static PackageDetails GetAssignablePackageDetailsByPackageId(string packageId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAssignablePackageDetailsByPackageId(packageId);
        }

        public static Dictionary<string, Module> GetAllModules()
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAllModules();
        }

        /// <summary>
        /// Takes an array of module ids and returns a two-level dictionary built by the service.
        /// The array is forwarded as is, so a null or empty array is handled, or rejected, by the
        /// service alone.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Feature>> GetFeatureByModuleIds(string[] moduleId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetFeatureByModuleIds(moduleId);
        }

        public static Dictionary<string, Dictionary<string, Usage>> GetUsageByModuleIds(string[] moduleId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetUsageByModuleIds(moduleId);
        }

        public static Dictionary<string, Service> GetAllServices()
        {
            return ServiceLocator.Resolve<ILicenseService>().GetAllServices();
        }

        public static Service GetService(string serviceId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetService(serviceId);
        }

        public static Dictionary<string, Dictionary<string, Module>> GetModuleByServiceIds(string[] serviceIds)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetModuleByServiceIds(serviceIds);
        }

        /// <summary>
        /// The single-id and array-id lookups for roles and users are distinct service calls. The
        /// array forms are not built here as loops over the single-id forms.
        /// </summary>
        public static Dictionary<string, Service> GetServicesByRoleId(string roleId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetServicesByRoleId(roleId);
        }

        public static Dictionary<string, Service> GetServicesByRoleIds(string[] roleIds)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetServicesByRoleIds(roleIds);
        }

        /// <summary>
        /// Updating and deleting role and user services return nothing. Success can only be seen
        /// through a later lookup such as GetServicesByRoleId, and failure only as an exception
        /// from the service.
        /// </summary>
        public static void UpdateRoleServices(string roleId, string[] serviceIds)
        {
            ServiceLocator.Resolve<ILicenseService>().UpdateRoleServices(roleId, serviceIds);
        }

        public static void DeleteRoleServices(string roleId, string[] serviceIds)
        {
            ServiceLocator.Resolve<ILicenseService>().DeleteRoleServices(roleId, serviceIds);
        }

        public static Dictionary<string, Service> GetServicesByUserId(string userId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetServicesByUserId(userId);
        }

        public static Dictionary<string, Service> GetServicesByUserIds(string[] userIds)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetServicesByUserIds(userIds);
        }

        public static void UpdateUserServices(string userId, string[] serviceIds)
        {
            ServiceLocator.Resolve<ILicenseService>().UpdateUserServices(userId, serviceIds);
        }

        public static void DeleteUserServices(string userId, string[] serviceIds)
        {
            ServiceLocator.Resolve<ILicenseService>().DeleteUserServices(userId, serviceIds);
        }

        public static Dictionary<string, TenantServiceMapping> GetTenantServicesByTenantId(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetTenantServicesByTenantId(tenantId);
        }

        public static Dictionary<string, TenantServiceMapping> GetActiveAndFutureTenantServicesByTenantId(string tenantId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetActiveAndFutureTenantServicesByTenantId(tenantId);
        }

        public static TenantServiceMapping GetTenantServiceByMappingId(string tenantServiceMappingId)
        {
            return ServiceLocator.Resolve<ILicenseService>().GetTenantServiceByMappingId(tenantServiceMappingId);
        }

        /// <summary>
        /// Insert returns the service's string result, while UpdateTenantService returns nothing.
        /// In both cases the mapping object is passed straight through.
        /// </summary>
        public static string InsertTenantService(TenantServiceMapping tenantServiceMapping)
        {
            return ServiceLocator.Resolve<ILicenseService>().InsertTenantService(tenantServiceMapping);
        }

        public static void UpdateTenantService(TenantServiceMapping tenantServiceMapping)
        {
            ServiceLocator.Resolve<ILicenseService>().UpdateTenantService(tenantServiceMapping);
        }

        public static string UpdateTenantLicense(TenantLicense tenantLicense)
        {
            return ServiceLocator.Resolve<ILicenseService>().UpdateTenantLicense(tenantLicense);
        }

        public static void DeleteTenantService(string tenantServiceMappingId)
        {
            ServiceLocator.Resolve<ILicenseService>().DeleteTenantService(tenantServiceMappingId);
        }

        /// <summary>
        /// This array overload of DeleteTenantService forwards to the service's plural
        /// DeleteTenantServices. It makes one call for all ids rather than deleting them one at a
        /// time.
        /// </summary>
        public static void DeleteTenantService(string[] tenantServiceMappingIds)
        {
            ServiceLocator.Resolve<ILicenseService>().DeleteTenantServices(tenantServiceMappingIds);
        }

        /// <summary>
        /// Deactivation and activation take only the tenant id and return nothing, so any failure
        /// reaches the caller only as an exception from the service.
        /// </summary>
        public static void DeactivateTenantLicense(string tenantId)
        {
            ServiceLocator.Resolve<ILicenseService>().DeactivateTenantLicense(tenantId);
        }

        public static void ActivateTenantLicense(string tenantId)
        {
            ServiceLocator.Resolve<ILicenseService>().ActivateTenantLicense(tenantId);
        }
    }
}
