using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Library;
using System.Reflection;
using Module = NorbeVex.Model.LicenseManagement.Module;

namespace NorbeVex.ServiceContracts.LicenseManagement
{
    /// <summary>
    /// Provide service contract to Licence Management Services
    /// </summary>
    [ServiceContract]
    public interface ILicenseService
    {
        /// <summary>
        /// To insert License Package Details
        /// </summary>
        /// <param name="licensePackageDetails"></param>
        /// <returns>string id</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/InsertPackage")]
        string InsertPackage(PackageDetails licensePackageDetails);

        /// <summary>
        /// To Update License Package Details
        /// </summary>
        /// <param name="licensePackageDetails"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdatePackage")]
        string UpdatePackage(PackageDetails licensePackageDetails);

        /// <summary>
        /// To Permanently Delete License Package Details
        /// </summary>
        /// <param name="packageId"></param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/PermanentDeleteLicensePackage/{packageId}")]
        void PermanentDeleteLicensePackage(string packageId);

        /// <summary>
        /// To Delete License Package Details
        /// </summary>
        /// <param name="packageId"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteLicensePackage/{packageId}")]
        void DeleteLicensePackage(string packageId);

        /// <summary>
        /// To Get All Package Details
        /// </summary>
        /// <returns>packagedetails list</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllPackageDetails")]
        Dictionary<string, PackageDetails> GetAllPackageDetails();

        /// <summary>
        /// To Get All Package Details by tenant id
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>PackageDetails List</returns>
        [OperationContract(Name = "GetAllPackageDetailsByTenantId")]
        [WebGet(UriTemplate = "/GetAllPackageDetails/{tenantId}")]
        Dictionary<string, PackageDetails> GetAllPackageDetails(string tenantId);

        /// <summary>
        /// To Get Unrestricted package
        /// </summary>
        /// <returns>Package Details</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUnRestrictedPackage")]
        PackageDetails GetUnRestrictedPackage();

        /// <summary>
        /// To Get All Assignable Package Details
        /// </summary>
        /// <returns>packagedetails list</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPackageDetails")]
        Dictionary<string, PackageDetails> GetPackageDetails();

        /// <summary>
        /// Get Package Details by Tenant ID
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>package Details</returns>
        [OperationContract(Name = "GetPackageDetailsByTenantId")]
        Dictionary<string, PackageDetails> GetPackageDetails(string tenantId);

        /// <summary>
        /// Validate Tenant License by Tenant ID
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>True/False</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/ValidateTenantLicense/{tenantId}")]
        bool ValidateTenantLicense(string tenantId);

        /// <summary>
        /// Validate Module by Tenant ID
        /// </summary>
        /// <param name="moduleNameAccessed"></param>
        /// <param name="tenantId"></param>
        /// <returns>True/false</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/ValidateModuleLicense/{moduleNameAccessed}/{tenantId}")]
        bool ValidateModuleLicense(string moduleNameAccessed, string tenantId);

        /// <summary>
        /// Validate UsageLicense
        /// </summary>
        /// <param name="usageType">UsageType</param>
        /// <param name="usageCode">UsageCode</param>
        /// <param name="amount">amount</param>
        /// <param name="tenantId">TenantId</param>
        /// <returns>serialized message</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ValidateUsageLicense", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string ValidateUsageLicense(string usageType, string usageCode, double amount, string tenantId);

        /// <summary>
        /// To Get Usage Status
        /// </summary>
        /// <param name="usageCode"></param>
        /// <param name="tenantId"></param>
        /// <returns>Usage Status</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUsageStatus/{usageName}/{tenantId}")]
        UsageStatus GetUsageStatus(string usageCode, string tenantId);

        /// <summary>
        /// To create license for License Package
        /// </summary>
        /// <param name="tenantLicense"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CreateLicenseForLicensePackage")]
        void CreateLicenseForLicensePackage(TenantLicense tenantLicense);

        /// <summary>
        /// To Get All LicensePackage
        /// </summary>
        /// <returns>List of LicensePackage</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllLicensePackage")]
        List<LicensePackage> GetAllLicensePackage();

        /// <summary>
        /// Get All Tenant license Package by Tenant Id
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>Tenant List</returns>
        [OperationContract(Name = "GetAllLicensePackageByTenantId")]
        [WebGet(UriTemplate = "/GetAllLicensePackageByTenantId")]
        List<LicensePackage> GetAllLicensePackage(string tenantId);

        /// <summary>
        /// Get Assignable License Packages
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>Tenant List</returns>
        [OperationContract(Name = "GetAssignableLicensePackages")]
        [WebGet(UriTemplate = "/GetAssignableLicensePackages")]
        List<LicensePackage> GetAssignableLicensePackages(string tenantId);

        /// <summary>
        /// Get Tenant License
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>TenantLicense</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantLicense/{tenantId}")]
        TenantLicense GetTenantLicense(string tenantId);

        /// <summary>
        /// Get Inactive Tenant License
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>TenantLicense</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetInActiveTenantLicense/{tenantId}")]
        TenantLicense GetInActiveTenantLicense(string tenantId);

        /// <summary>
        /// Get Tenant License History
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>TenantLicense</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantLicenseHistory/{tenantId}")]
        List<TenantLicense> GetTenantLicenseHistory(string tenantId);

        /// <summary>
        /// Search Tenant License
        /// </summary>
        /// <param name="condition"></param>
        /// <returns>TenantLicense List</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/SearchTenantLicenses")]
        Dictionary<Guid, TenantLicense> SearchTenantLicenses(TenantLicenseSearchCondition condition);

        /// <summary>
        /// To Update Tenant License 
        /// </summary>
        /// <param name="tenantLicense"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantLicense")]
        string UpdateTenantLicense(TenantLicense tenantLicense);

        /// <summary>
        /// To Deactivate Tenant License 
        /// </summary>
        /// <param name="tenantId"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeactivateTenantLicense/{tenantId}")]
        void DeactivateTenantLicense(string tenantId);

        /// <summary>
        /// To Activate Tenant License 
        /// </summary>
        /// <param name="tenantId"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ActivateTenantLicense/{tenantId}")]
        void ActivateTenantLicense(string tenantId);

        /// <summary>
        /// To insert Tenant License
        /// </summary>
        /// <param name="tenantLicense"></param>
        /// <returns>License Id</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/InsertTenantLicense")]
        string InsertTenantLicense(TenantLicense tenantLicense);


        /// <summary>
        /// To update License For License Package
        /// </summary>
        /// <param name="tenantLicense"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateLicenseForLicensePackage")]
        void UpdateLicenseForLicensePackage(TenantLicense tenantLicense);

        /// <summary>
        /// Get Package Details By Package Id
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns>packagedetails</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPackageDetailsByPackageId/{packageId}")]
        PackageDetails GetPackageDetailsByPackageId(string packageId);

        /// <summary>
        /// Get Assignable Package Details By Package Id
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns>packagedetails</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAssignablePackageDetailsByPackageId/{packageId}")]
        PackageDetails GetAssignablePackageDetailsByPackageId(string packageId);

        /// <summary>
        /// Get All Services
        /// </summary>
        /// <returns>Service List</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllServices")]
        Dictionary<string, Service> GetAllServices();

        /// <summary>
        /// Get Service by Service Id
        /// </summary>
        /// <param name="serviceId"></param>
        /// <returns>Service</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetService/{serviceId}")]
        Service GetService(string serviceId);


        /// <summary>
        /// Gets the modules by service ids.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetModuleByServiceIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, Module>> GetModuleByServiceIds(string[] serviceIds);
        /// <summary>
        /// Get Services by Role ID
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns>Service</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetServicesByRoleId/{roleId}")]
        Dictionary<string, Service> GetServicesByRoleId(string roleId);

        /// <summary>
        /// Gets the services by role ids.
        /// </summary>
        /// <param name="roleIds">The role ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetServicesByRoleIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Service> GetServicesByRoleIds(string[] roleIds);

        /// <summary>
        /// Get Services by User ID
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>Service</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetServicesByUserId/{userId}")]
        Dictionary<string, Service> GetServicesByUserId(string userId);

        /// <summary>
        /// Gets the services by user ids.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetServicesByUserIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Service> GetServicesByUserIds(string[] userIds);

        /// <summary>
        /// Update Role Services
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="serviceIds"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateRoleServices", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateRoleServices(string roleId, string[] serviceIds);

        /// <summary>
        /// Delete Role Services
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="serviceIds"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteRoleServices", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteRoleServices(string roleId, string[] serviceIds);

        /// <summary>
        /// Update User Services
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="serviceIds"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateUserServices", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateUserServices(string userId, string[] serviceIds);

        /// <summary>
        /// Delete User Services
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="serviceIds"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteUserServices", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteUserServices(string userId, string[] serviceIds);

        /// <summary>
        /// Get Tenant Services by Tenant Id
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>TenantServiceMapping</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantServicesByTenantId/{tenantId}")]
        Dictionary<string, TenantServiceMapping> GetTenantServicesByTenantId(string tenantId);

        /// <summary>
        /// Get Active and future Tenant Services by Tenant Id
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>TenantServiceMapping</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetActiveAndFutureTenantServicesByTenantId/{tenantId}")]
        Dictionary<string, TenantServiceMapping> GetActiveAndFutureTenantServicesByTenantId(string tenantId);

        /// <summary>
        /// Get Tenant Service by mapping Id
        /// </summary>
        /// <param name="tenantServiceMappingId"></param>
        /// <returns>TenantServiceMapping</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantServiceByMappingId/{tenantServiceMappingId}")]
        TenantServiceMapping GetTenantServiceByMappingId(string tenantServiceMappingId);

        /// <summary>
        /// Insert Tenant Service
        /// </summary>
        /// <param name="tenantServiceMapping"></param>
        /// <returns>TenantServiceMapping id</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/InsertTenantService")]
        string InsertTenantService(TenantServiceMapping tenantServiceMapping);

        /// <summary>
        /// Update Tenant Service 
        /// </summary>
        /// <param name="tenantServiceMapping"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantService")]
        void UpdateTenantService(TenantServiceMapping tenantServiceMapping);

        /// <summary>
        /// Delete Tenant Service
        /// </summary>
        /// <param name="tenantServiceMappingId"></param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteTenantService/{tenantServiceMappingId}")]
        void DeleteTenantService(string tenantServiceMappingId);

        /// <summary>
        /// To Delete Tenant Services
        /// </summary>
        /// <param name="tenantServiceMappingIds"></param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteTenantServices")]
        void DeleteTenantServices(string[] tenantServiceMappingIds);

        /// <summary>
        /// Get All Modules
        /// </summary>
        /// <returns>Module List</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllModules")]
        Dictionary<string, Module> GetAllModules();

        /// <summary>
        /// Gets the features by module ids.
        /// </summary>
        /// <param name="moduleIds">The module ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetFeatureByModuleIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, Feature>> GetFeatureByModuleIds(string[] moduleIds);

        /// <summary>
        /// Gets the usages by module ids.
        /// </summary>
        /// <param name="moduleIds">The module ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetUsageByModuleIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, Usage>> GetUsageByModuleIds(string[] moduleIds);

        /// <summary>
        /// Get Feature by services
        /// </summary>
        /// <param name="serviceIds"></param>
        /// <returns>Feature</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetFeatureByServiceIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, Feature>> GetFeatureByServiceIds(string[] serviceIds);

        /// <summary>
        /// Gets the license usage details by usage type.
        /// </summary>
        /// <param name="usageType">Type of the usage.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetLicenseUsageDetailsByUsageType/{usageType}/{tenantId}")]
        List<Usage> GetLicenseUsageDetailsByUsageType(string usageType, string tenantId);

        /// <summary>
        /// Resets the billing period blocked usage amount.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ResetBillingPeriodBlockedUsageAmount/{tenantId}")]
        void ResetBillingPeriodBlockedUsageAmount(string tenantId);
    }
}
