using System;
using System.Collections.Generic;
using NorbeVex.Model.LicenseManagement;
using System.Data.SqlClient;
using NorbeVex.Library;

namespace NorbeVex.DAL.LicenseManagement
{
    /// <summary>
    /// Data access layer to the tenant license management
    /// </summary>
    public interface ILicenseDAL
    {
        /// <summary>
        /// Gets the active license details of a tenant
        /// </summary>
        /// <param name="tenantId">tenant identifier</param>
        /// <returns>tenant license object</returns>
        TenantLicense GetTenantLicense(string tenantId);

        /// <summary>
        /// Gets the license history of a tenant
        /// </summary>
        /// <param name="tenantId">tenant identifier</param>
        /// <returns>tenant license object</returns>
        List<TenantLicense> GetTenantLicenseHistory(string tenantId);

        /// <summary>
        /// Searches the tenantlicense based on search condition
        /// </summary>
        /// <param name="condition">condition</param>
        /// <returns>Dict<tenantId,TenantLicense></returns>
        [Obsolete]
        Dictionary<Guid, TenantLicense> SearchTenantLicenses(TenantLicenseSearchCondition condition);

        /// <summary>
        /// Gets inactive license details of a tenant
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <returns>TenantLicense</returns>
        TenantLicense GetInActiveTenantLicense(string tenantId);

        #region Modules And Usages

        /// <summary>
        /// Inserts the module related to the license into database
        /// </summary>
        /// <param name="moduleLicense">Module License Set</param>
        /// <returns>returns ModuleLicenseId(in guid)</returns>
        string InsertModuleLicense(LicenseModule moduleLicense);

        /// <summary>
        /// Inserts the usages related to the Tenant Licenses into database
        /// </summary>
        /// <param name="licenseUsage">usage License Set</param>
        /// <returns>returns Usage Licenses Id(in guid)</returns>
        string InsertLicenseUsage(LicenseUsage licenseUsage);

        /// <summary>
        /// Inserts the Tenant License into database.
        /// </summary>
        /// <param name="tenantLicense">Tenant License Class, which has the license details</param>
        /// <returns>returns tenant license id</returns>
        string InsertTenantLicense(TenantLicense tenantLicense);

        /// <summary>
        /// gives all the packages in the system.
        /// </summary>
        /// <param name="packageId">packageId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>List of licence packages</returns>
        List<LicensePackage> GetAllPackages(string packageId, string tenantId);

        /// <summary>
        /// Update Tenant License
        /// </summary>
        /// <param name="tenantLicense">tenantLicense</param>
        /// <returns>tenant License Id</returns>
        string UpdateTenantLicense(TenantLicense tenantLicense);

        /// <summary>
        /// To insert License Features for Tenants
        /// </summary>
        /// <param name="licenseFeature">licenseFeature</param>
        /// <returns>returns LicenseFeatureId(in guid)</returns>
        string InsertLicenseFeature(LicenseFeature licenseFeature);

        #endregion Modules And Usages

        /// <summary>
        /// Permanent Delete License 
        /// </summary>
        /// <param name="packageId">packageId</param>
        void PermanentDeleteServicesForPackage(string packageId);

        /// <summary>
        /// Permanent Delete Module 
        /// </summary>
        /// <param name="packageId">packageId</param>
        void PermanentDeleteModulesForPackage(string packageId);

        /// <summary>
        /// Permanent Delete Feature 
        /// </summary>
        /// <param name="packageId">packageId</param>
        void PermanentDeleteFeaturesForPackage(string packageId);

        /// <summary>
        ///  Permanent Delete Usage 
        /// </summary>
        /// <param name="packageId">packageId</param>
        void PermanentDeleteUsagesForPackage(string packageId);

        #region Package

        /// <summary>
        /// To Update License Package
        /// </summary>
        /// <param name="packageDetails">packageDetails</param>
        /// <returns>License PackageId</returns>
        string UpdateLicensePackage(LicensePackage packageDetails);

        /// <summary>
        /// Checks the name of the duplicate package.
        /// </summary>
        /// <param name="packageName">Name of the package.</param>
        /// <param name="packageId">The package id.</param>
        /// <returns>
        /// 	<c>true</c> if [is duplicate package name] [the specified package id]; otherwise, <c>false</c>.
        /// </returns>
        bool CheckDupliucatePackageName(string packageName, string packageId);

        /// <summary>
        /// Checks the name of the duplicate package.
        /// </summary>
        /// <param name="packageName">Name of the package.</param>
        /// <param name="packageId">The package id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// 	<c>true</c> if [is duplicate package name] [the specified package id]; otherwise, <c>false</c>.
        /// </returns>
        bool CheckDupliucatePackageName(string packageName, string packageId, string tenantId);

        /// <summary>
        /// To Delete License Package
        /// </summary>
        /// <param name="licensePackageId">licensePackageId</param>
        void DeleteLicensePackage(string licensePackageId);

        /// <summary>
        /// Removes the license package identified by licensePackageId, as the separate counterpart
        /// to DeleteLicensePackage. Other members of this interface delete a package's services,
        /// modules, features and usages in their own calls, each taking the package id.
        /// </summary>
        void PermanentDeleteLicensePackage(string licensePackageId);

        /// <summary>
        /// To Delete License Module
        /// </summary>
        /// <param name="packageId">packageId</param>
        void DeleteModulesForPackage(string packageId);

        /// <summary>
        /// To Delete License Service
        /// </summary>
        /// <param name="packageId">packageId</param>
        void DeleteServicesForPackage(string packageId);

        /// <summary>
        /// To Delete License Feature
        /// </summary>
        /// <param name="packageId">packageId</param>
        void DeleteFeaturesForPackage(string packageId);

        /// <summary>
        ///  To Delete License Usage
        /// </summary>
        /// <param name="packageId">packageId</param>
        void DeleteUsagesForPackage(string packageId);

        /// <summary>
        /// Gets the licence details.
        /// </summary>
        /// <param name="unrestrictedPackageId">Reserved names for packageId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>details of all licences</returns>
        Dictionary<string, PackageDetails> GetAllPackageDetails(string unrestrictedPackageId, string tenantId);

        /// <summary>
        /// To get PackageDetails By PackageId
        /// </summary>
        /// <param name="packageId">packageId</param>
        /// <returns>PackageDetails By PackageId</returns>
        PackageDetails GetPackageDetailsByPackageId(string packageId);
        
        /// <summary>
        /// To get Assignable PackageDetails By PackageId
        /// </summary>
        /// <param name="packageId">Package ID</param>
        /// <returns>Assignable PackageDetails By PackageId</returns>
        PackageDetails GetAssignablePackageDetailsByPackageId(string packageId);

        /// <summary>
        /// Gets the licence details.
        /// </summary>
        /// <param name="unrestrictedPackageId">Reserved names for packageId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>details of all licences</returns>
        Dictionary<string, PackageDetails> GetPackageDetails(string unrestrictedPackageId, string tenantId);

        /// <summary>
        /// Replacement for the Getpackages API.
        /// </summary>
        /// <param name="filterActive">whether active is to be considered</param>
        /// <param name="skipLicensePackageId">skipping a particular license</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>list of all the packages.</returns>
        string[] GetPackageIds(bool filterActive, string skipLicensePackageId, string tenantId);

        /// <summary>
        /// To Get the tenant license by packageId
        /// </summary>
        /// <param name="packageId">packageId</param>
        /// <returns>List of tenant licence with passed packageId</returns>
        List<TenantLicense> GetTenantLicenseByPackageId(string packageId);

        #endregion Package

        #region Services

        /// <summary>
        /// To get Services
        /// </summary>
        /// <returns>Services</returns>
        Dictionary<string, NorbeVex.Model.LicenseManagement.Service> GetAllServices();

        /// <summary>
        /// To get Service 
        /// </summary>
        /// <param name="serviceId">serviceId</param>
        /// <returns>Service</returns>
        Service GetService(string serviceId);

        /// <summary>
        /// To get Modules based on serviceIds
        /// </summary>
        /// <param name="serviceIds">serviceIds</param>
        /// <returns>Modules based on serviceIds</returns>
        Dictionary<string, Dictionary<string, Module>> GetModuleByServiceIds(string[] serviceIds);

        /// <summary>
        /// To Get Services By RoleId
        /// </summary>
        /// <param name="roleId">roleId</param>
        /// <returns>Services By RoleId</returns>
        Dictionary<string, NorbeVex.Model.LicenseManagement.Service> GetServicesByRoleId(string roleId);

        /// <summary>
        /// To Get Services By RoleIds
        /// </summary>
        /// <param name="roleIds">roleIds</param>
        /// <returns>Services By RoleIds</returns>
        Dictionary<string, NorbeVex.Model.LicenseManagement.Service> GetServicesByRoleIds(string[] roleIds);

        /// <summary>
        /// To Update RoleServices
        /// </summary>
        /// <param name="roleId">roleId</param>
        /// <param name="serviceIds">serviceIds</param>
        void UpdateRoleServices(string roleId, string[] serviceIds);

        /// <summary>
        /// To Delete RoleServices
        /// </summary>
        /// <param name="roleId">roleId</param>
        /// <param name="serviceIds">serviceIds</param>
        void DeleteRoleServices(string roleId, string[] serviceIds);


        /// <summary>
        /// To Get Services By userId
        /// </summary>
        /// <param name="userId">userId</param>
        /// <returns>Services By userId</returns>
        Dictionary<string, NorbeVex.Model.LicenseManagement.Service> GetServicesByUserId(string userId);

        /// <summary>
        /// To Get Services By userIds
        /// </summary>
        /// <param name="userIds">userIds</param>
        /// <returns>Services By userIds</returns>
        Dictionary<string, NorbeVex.Model.LicenseManagement.Service> GetServicesByUserIds(string[] userIds);
        
        /// <summary>
        /// To Update UserServices
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="serviceIds">serviceIds</param>
        void UpdateUserServices(string userId, string[] serviceIds);

        /// <summary>
        /// To Delete UserServices
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="serviceIds">serviceIds</param>
        void DeleteUserServices(string userId, string[] serviceIds);

        /// <summary>
        /// Checks the tenant service period.
        /// </summary>
        /// <param name="tenantServiceMapping">The tenant service mapping.</param>
        bool CheckTenantServicePeriod(TenantServiceMapping tenantServiceMapping);

        /// <summary>
        /// To Get TenantServices based on tenantId
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <returns>TenantServices based on tenantId</returns>
        Dictionary<string, TenantServiceMapping> GetTenantServicesByTenantId(string tenantId);

        /// <summary>
        /// To get TenantServices based on tenantId and future bool
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="fetchFuture">fetch future or not</param>
        /// <returns>TenantServices</returns>
        Dictionary<string, TenantServiceMapping> GetTenantServicesByTenantId(string tenantId, bool fetchFuture);

        /// <summary>
        /// To get TenantService By MappingId 
        /// </summary>
        /// <param name="tenantServiceMappingId">tenantServiceMappingId</param>
        /// <returns>TenantService</returns>
        TenantServiceMapping GetTenantServiceByMappingId(string tenantServiceMappingId);

        /// <summary>
        /// To Insert TenantService
        /// </summary>
        /// <param name="tenantServiceMapping">tenantServiceMapping</param>
        /// <returns>Returns TenantServiceId(in Guid)</returns>
        string InsertTenantService(TenantServiceMapping tenantServiceMapping);

        /// <summary>
        /// To Update TenantService
        /// </summary>
        /// <param name="tenantServiceMapping">tenantServiceMapping</param>
        void UpdateTenantService(TenantServiceMapping tenantServiceMapping);

        /// <summary>
        ///  To Delete TenantService
        /// </summary>
        /// <param name="tenantServiceMappingId">tenantServiceMappingId</param>
        void DeleteTenantService(string tenantServiceMappingId);

       /// <summary>
       /// To Delete TenantServices
       /// </summary>
       /// <param name="tenantServiceMappingIds">TenantServiceMappingIds</param>
        void DeleteTenantServices(string[] tenantServiceMappingIds);

        #endregion Services      

        #region Modules

        /// <summary>
        /// To get Modules
        /// </summary>
        /// <returns>Modules</returns>
        Dictionary<string, Module> GetAllModules();

        /// <summary>
        /// To get Features based on moduleIds
        /// </summary>
        /// <param name="moduleId">moduleIds</param>
        /// <returns>Features based on moduleIds</returns>
        Dictionary<string, Dictionary<string, Feature>> GetFeatureByModuleIds(string[] moduleId);

        /// <summary>
        /// To Get Usage based on moduleIds
        /// </summary>
        /// <param name="moduleId">moduleIds</param>
        /// <returns>Usage based on moduleIds</returns>
        Dictionary<string, Dictionary<string, Usage>> GetUsageByModuleIds(string[] moduleId);

        #endregion Modules

        #region Feature

        /// <summary>
        /// To get Features based on serviceIds
        /// </summary>
        /// <param name="serviceIds">serviceIds</param>
        /// <returns>Features based on serviceIds</returns>
        Dictionary<string, Feature> GetFeaturesByServiceIds(string[] serviceIds);
        #endregion Feature

        /// <summary>
        /// Permanent Delete License Module 
        /// </summary>
        /// <param name="tenantLicenseId">tenantLicenseId</param>
        void PermanentDeleteLicenseModule(string tenantLicenseId);

        /// <summary>
        /// Permanent Delete License Usage 
        /// </summary>
        /// <param name="tenantLicenseId">tenantLicenseId</param>
        void PermanentDeleteLicenseUsage(string tenantLicenseId);

        /// <summary>
        /// Permanent Delete License Feature 
        /// </summary>
        /// <param name="tenantLicenseId">tenantLicenseId</param>
        void PermanentDeleteLicenseFeature(string tenantLicenseId);

        /// <summary>
        /// To Insert Service For Package
        /// </summary>
        /// <param name="licensePackageService">licensePackageService</param>
        /// <returns>Returns licensePackageServiceId</returns>
        string InsertServiceForPackage(PackageService licensePackageService);

        /// <summary>
        /// To Insert Module For Package
        /// </summary>
        /// <param name="licensePackageModule">licensePackageModule</param>
        /// <returns> Returns licensePackageModuleId</returns>
        string InsertModuleForPackage(PackageModule licensePackageModule);

        /// <summary>
        /// To Insert  Usage For Package
        /// </summary>
        /// <param name="licensePackageUsage">licensePackageUsage</param>
        /// <returns>Returns licensePackageUsageId</returns>
        string InsertUsageForPackage(PackageUsage licensePackageUsage);

        /// <summary>
        /// To Insert Feature For Package
        /// </summary>
        /// <param name="licensePackageFeature">licensePackageFeature</param>
        /// <returns>Return licensePackageFeatureId</returns>
        string InsertFeatureForPackage(PackageFeature licensePackageFeature);

        /// <summary>
        /// To Insert License package
        /// </summary>
        /// <param name="packageDetails">packageDetails</param>
        /// <returns>Return LicensePackageId</returns>
        string InsertLicensepackage(LicensePackage packageDetails);

        /// <summary>
        /// To Validate TenantLicense
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Boolean value</returns>
        bool ValidateTenantLicense(string tenantId);

        /// <summary>
        /// To Get LicensePackage
        /// </summary>
        /// <param name="packageId">packageId</param>
        /// <returns>LicensePackage</returns>
        LicensePackage GetLicensePackage(string packageId);
    }
}
