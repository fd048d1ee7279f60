/*
 * Creates, updates, approves, activates, deletes and queries tenants, and maintains the mappings
 * between roles, users and tenants. Most write paths follow one sequence: a privilege check,
 * argument and duplicate validation, then a ReadCommitted TransactionScope that runs the
 * configured pre-processor, the data-layer call, the license work and the post-processor before
 * completing. The static TenantCacheService holds tenant data under several keys (tenant code, URL
 * and tenant code string), so the create, update, approve, activate and delete paths evict or
 * refresh those entries and clear the relation cache. Provisioning funnels through
 * CreateTenantDetails, which also creates the admin user and its role, settings, and an activation
 * key that ActivateTenant later decrypts and checks. DbExceptions from the data layer are
 * rewrapped as TenantException or TenantActivationException.
 */
#region NorbeVex using statements

using NorbeVex.DAL;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.DAL.UserManagement;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.MasterData;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.PartitionManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.MasterData;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Services.UserManagement;

#endregion NorbeVex using statements

#region System namespaces

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Transactions;
using System.Web;
using System.Web.Hosting;

#endregion System namespaces

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
    /// The class has no instance fields, only two constant names. All shared state lives in static
    /// caches, the service locator and UserIdentity, so each call depends only on its arguments and
    /// the ambient caller identity. ASP.NET compatibility is allowed but not required, so
    /// HttpContext.Current can be null when the service is hosted without it; GetActivationUrl
    /// checks for that before reading the request.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TenantService : ITenantService
    {
        #region Private variables

        /// <summary>
        /// Name used to look up the tenant pre-processor in ProcessorProviderFactory. Each lookup
        /// in this class tests the result for null, so when no provider is registered under this
        /// name the pre-processing step is skipped instead of failing the operation.
        /// </summary>
        private const string _preProcessorName = "TenantPreProcessor";
        /// <summary>
        /// Name of the post-processor counterpart, with the same skip-when-absent rule.
        /// ExecutePostProcessor still calls PostProcessProvider.Execute before it looks this
        /// provider up, so that call runs even when no provider is registered.
        /// </summary>
        private const string _postProcessorName = "TenantPostProcessor";

        #endregion Private variables

        #region ITenantService Members

        /// <summary>
        /// Provisions the tenant.
        /// </summary>
        /// <param name="tenantDetails">The tenant details.</param>
        /// <param name="address">The address.</param>
        /// <param name="contactDetails">The contact details.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="tenantAdminUserDetail">tenant admin user detail.s</param>
        /// <param name="tenantAdminMembershipDetail">tenant admin membership details</param>
        /// <returns>
        /// Returns tenant code
        /// </returns>
        public string ProvisionTenant(TenantDetails tenantDetails, Address address, ContactDetails contactDetails, User tenantAdminUserDetail, MembershipDetails tenantAdminMembershipDetail, TenantLicense tenantLicense)
        {
            // Gathers the loose parts into a Tenant without validating them; null or invalid parts
            // are caught downstream by ValidateParameters and CheckDuplicates inside
            // CreateTenantDetails.
            Tenant tenant = new Tenant
            {
                TenantDetails = tenantDetails,
                Address = address,
                ContactDetail = contactDetails,
                TenantAdminUserdetail = tenantAdminUserDetail,
                TenantAdminMembershipdetail = tenantAdminMembershipDetail
            };

            // Goes through the Tenant overload, which passes an empty connection string, so no
            // tenant connection-string setting is validated or written for this entry point.
            return ProvisionTenant(tenant, tenantLicense);
        }

        /// <summary>
        /// Provisions the tenant.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <returns>
        /// Returns tenant code
        /// </returns>
        public string ProvisionTenant(Tenant tenant, TenantLicense tenantLicense)
        {
            // An empty string and null behave the same downstream, because ValidateParameters and
            // CreateTenantDetails both test it with IsNullOrEmpty and skip the connection-string
            // checks and the UserConnectionString setting.
            return ProvisionTenantWithConnString(tenant, tenantLicense, string.Empty);
        }

        /// <summary>
        /// Creates a new tenant with connection string.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="userConnectionString">User connection string</param>
        /// <returns>
        /// Returns tenant code
        /// </returns>
        [SuppressMessage("Microsoft.Security", "CA2100:ReviewSqlQueriesForSecurityVulnerabilities", Justification = "Approved")]
        public string ProvisionTenantWithConnString(Tenant tenant, TenantLicense tenantLicense, string userConnectionString)
        {
            // A null template means CheckAccess checks only the AddTenant privilege, no settings
            // template is saved, and the self-registration mail choice, which depends on template
            // attributes, sends no activation mail.
            return CreateTenantDetails(tenant, tenantLicense, null, userConnectionString);
        }

        /// <summary>
        /// Provisions the tenant.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="tenantSettingsTemplate">The tenant settings template</param>
        /// <returns>
        /// Returns tenant code
        /// </returns>
        public string ProvisionTenant(Tenant tenant, TenantLicense tenantLicense, TenantSettingsTemplate tenantSettingsTemplate)
        {
            // These three guards run before CreateTenantDetails performs its access check, so a
            // malformed template fails with an argument error even for a caller who lacks the
            // AddTenant privilege.
            Guard.Null("tenantSettingsTemplate", tenantSettingsTemplate);
            // The template must carry at least one attribute; an empty attribute collection is
            // rejected here even though the connection-string attribute itself is optional.
            Guard.NullOrEmptyEnumerable("tenantSettingsTemplate.Attributes", tenantSettingsTemplate.Attributes);
            Guard.NullOrEmpty("tenantSettingsTemplate.TemplateId", tenantSettingsTemplate.TemplateId);
            // Only the first attribute whose AttributeId equals "UserConnectionString" with an
            // ordinal, case-sensitive match is used; any further attribute with the same id is
            // ignored.
            SettingsAttribute settAttr = tenantSettingsTemplate.Attributes.Where<SettingsAttribute>(x => x.AttributeId.Equals("UserConnectionString")).FirstOrDefault();
            // With no such attribute the value is empty and provisioning skips connection-string
            // handling; a value that is present must have the "connection~provider" form that
            // ValidateParameters enforces.
            string dbConnString = settAttr != null ? settAttr.AttributeValue : string.Empty;
            return CreateTenantDetails(tenant, tenantLicense, tenantSettingsTemplate, dbConnString);
        }

        /// <summary>
        /// Updates the tenant info.
        /// </summary>
        /// <param name="tenantDetails">The tenant details.</param>
        /// <param name="address">The address.</param>
        /// <param name="contactDetails">The contact details.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <returns>
        /// Returns tenant code
        /// </returns>
        public string UpdateTenantInfo(TenantDetails tenantDetails, Address address, ContactDetails contactDetails, TenantLicense tenantLicense)
        {
            // Admin user and membership details stay null here, unlike in the provisioning
            // wrapper; the update path reads only the details, address and contact parts plus the
            // license.
            Tenant tenant = new Tenant
            {
                TenantDetails = tenantDetails,
                Address = address,
                ContactDetail = contactDetails,
            };

            return UpdateTenantInfo(tenant, tenantLicense);
        }

        /// <summary>
        /// Updates the tenant info.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <returns>
        /// Returns tenant code
        /// </returns>
        public string UpdateTenantInfo(Tenant tenant, TenantLicense tenantLicense)
        {
            // Unlike creation, an update requires a TenantCode and a ParentTenantId to be present
            // up front; creation fills in ParentTenantId when it is empty and receives the
            // TenantCode from the data layer.
            Guard.Null("tenant", tenant);
            Guard.Null("tenant.TenantDetails", tenant.TenantDetails);
            Guard.Null("tenantLicense", tenantLicense);
            Guard.NullOrEmpty("tenant.TenantDetails.TenantCode", tenant.TenantDetails.TenantCode);
            Guard.NullOrEmpty("tenant.TenantDetails.TenantName", tenant.TenantDetails.TenantName);
            Guard.NullOrEmpty("tenant.TenantDetails.ParentTenantId", tenant.TenantDetails.ParentTenantId);

            // URL and Website are optional: only non-empty values are validated, so an empty value
            // passes here and is also skipped by the duplicate checks below.
            if (!string.IsNullOrEmpty(tenant.TenantDetails.URL) && !Util.ValidateURL(tenant.TenantDetails.URL))
            {
                throw new InvalidURLException("Invalid URL.");
            }

            if (!string.IsNullOrEmpty(tenant.TenantDetails.Website) && !Util.ValidateURL(tenant.TenantDetails.Website))
            {
                throw new InvalidWebsiteException("Invalid Website.");
            }

            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // The comparison is ordinal and case-sensitive. When callers edit their own tenant,
            // the plain UpdateTenant privilege is enough; for any other tenant a tenant-scoped
            // check is made with the Manage fetch type, using the caller's user id and tenant.
            if (UserIdentity.TenantID.Equals(tenant.TenantDetails.TenantCode))
            {
                if (!acessControl.CheckPrivilege(PrivilegeConstants.UpdateTenant))
                {
                    throw new UnauthorizedAccessException("Permission to access UpdateTenantInfo method is denied.");
                }
            }
            else
            {
                // A throwaway TenantDetails is created only to read its EntityIdentifier for the
                // scope check; the same pattern appears in the view and delete checks below.
                if (!acessControl.CheckTenantAccessWithTenantScope(
                             UserIdentity.UserId,
                             PrivilegeConstants.UpdateTenant,
                             tenant.TenantDetails.TenantCode,
                             new TenantDetails().EntityIdentifier,
                             FetchType.Manage,
                             UserIdentity.TenantID))
                {
                    throw new UnauthorizedAccessException("Permission to access UpdateTenantInfo method is denied.");
                }
            }

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                // All three duplicate checks run before any cache eviction or transaction, so a
                // duplicate name, website or URL throws and leaves the caches and stored data
                // untouched.
                if (tenantDetailsDAL.CheckDuplicateTenantName(tenant.TenantDetails.TenantName, tenant.TenantDetails.TenantCode))
                {
                    throw new DuplicateTenantNameException("Tenant Name is already exists.");
                }

                if (!string.IsNullOrEmpty(tenant.TenantDetails.Website) && tenantDetailsDAL.CheckDuplicateWebsite(tenant.TenantDetails.Website, tenant.TenantDetails.TenantCode))
                {
                    throw new DuplicateWebsiteException("Tenant Website is already exists.");
                }

                if (!string.IsNullOrEmpty(tenant.TenantDetails.URL) && tenantDetailsDAL.CheckDuplicateURL(tenant.TenantDetails.URL, tenant.TenantDetails.TenantCode))
                {
                    throw new DuplicateURLException("Tenant URL is already exists.");
                }

                // The stored tenant is read (cache first) to learn its current URL and code
                // string, because the cache entries are keyed by those values and the incoming
                // update may change them; evicting under the new URL would leave the old entry in
                // place.
                Tenant tenantDetails = GetTenantDetailsByTenantId(tenant.TenantDetails.TenantCode);
                // This eviction runs before the transaction starts. If the update later fails, the
                // read paths such as GetTenantDetailsByURL and GetTenantDetailsByTenantCodeString
                // reload these entries from storage on their next cache miss.
                TenantCacheService.RemoveTenantUrlCache(tenantDetails.TenantDetails.URL);
                TenantCacheService.RemoveTenantDetailsFromCache(tenantDetails.TenantDetails.TenantCodeString);
                // ReadCommitted is set explicitly because a TransactionScope otherwise defaults to
                // Serializable isolation.
                TransactionOptions transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                };

                // TransactionScopeOption.Required joins an ambient transaction when one exists, so
                // if this is called inside an outer scope the update commits only when that outer
                // scope completes.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    #region On Before tenant update processor

                    // The update pre-processor receives TenantDetails as the entity and the full
                    // tenant plus license in its argument array. A false return throws before any
                    // write, so Complete is never reached.
                    IPreProcessorProvider preProcessorProvider = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);
                    if (preProcessorProvider != null)
                    {
                        object[] inputArgs = new object[] { tenant, tenantLicense };
                        if (!preProcessorProvider.PreProcessorUpdate(tenant.TenantDetails.TenantCode, tenant.TenantDetails, inputArgs))
                        {
                            throw new TenantException("Pre Processor updated not successfully.");
                        }
                    }

                    #endregion On Before tenant update processor

                    // The data request normally runs under the caller's tenant; when the incoming
                    // tenant names a parent with a code, that parent's code is used instead.
                    string operationalTenantCode = UserIdentity.TenantID;

                    if (tenant.TenantDetails.ParentTenant != null && !string.IsNullOrEmpty(tenant.TenantDetails.ParentTenant.TenantCode))
                    {
                        operationalTenantCode = tenant.TenantDetails.ParentTenant.TenantCode;
                    }

                    // Update the tenant details
                    DataUpdateRequest dr = new DataUpdateRequest(tenant.TenantDetails.TenantCode, tenant, operationalTenantCode);

                    ITenantDAL tenantDal;
                    tenantDal = DALImplementationFactory.Resolve<ITenantDAL>();
                    // The tenant row is written first, so the license update that follows runs in
                    // the same scope, and a license or post-processor failure rolls back the
                    // tenant change with it.
                    tenantDal.Update(dr);

                    // Update the Tenant license
                    ILicenseService licenceService = ServiceLocator.Resolve<ILicenseService>();
                    // The license is bound to the updated tenant's code, overriding any TenantId
                    // the caller set, and the code returned by the license service replaces
                    // TenantLicenseCode before the post-processor sees the license.
                    tenantLicense.TenantId = tenant.TenantDetails.TenantCode;
                    tenantLicense.TenantLicenseCode = licenceService.UpdateTenantLicense(tenantLicense);

                    // A false result from the post-processor throws inside the scope, which skips
                    // Complete, so both the tenant and license updates are rolled back on dispose.
                    IPostProcessorProvider postProcessorProvider = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    if (postProcessorProvider != null)
                    {
                        object[] inputArgs = new object[] { tenant, tenantLicense };
                        if (!postProcessorProvider.PostProcessorUpdate(tenant.TenantDetails.TenantCode, tenant.TenantDetails, inputArgs))
                        {
                            throw new TenantException("Post Processor updated not successfully.");
                        }
                    }
                    // Complete only marks the scope as successful; the commit happens when the
                    // using block disposes it, which is after the cache writes below.
                    scope.Complete();

                    // Update the Tenant Details cache
                    TenantCacheService.AddTenantToCache(tenant.TenantDetails.TenantCode, tenant);
                    TenantCacheService.AddTenantDetailsToCache(tenant.TenantDetails.URL, tenant.TenantDetails);
                    TenantCacheService.AddTenantIdToCache(tenant.TenantDetails.TenantCodeString, tenant.TenantDetails.TenantCode);
                    TenantCacheService.AddTenantDetailsForTenantCodeToCache(tenant.TenantDetails.TenantCodeString, tenant.TenantDetails);

                    // Clear the tenant types for the specified tenant
                    TenantTypesService.RemoveFromCache(tenant.TenantDetails.TenantCode);
                    TenantRelationCacheService.ClearAllRelationCache();
                }

                // Returns the caller-supplied tenant code; an update never changes it.
                return tenant.TenantDetails.TenantCode;
            }
            catch (LicenseException licenseException)
            {
                // Only license, user-detail and database exceptions are rewrapped as
                // TenantException here; every other exception raised in the try, including the
                // duplicate and processor exceptions above, propagates as it is.
                throw new TenantException("Exception while updating license for tenant.", licenseException);
            }
            catch (UserDetailException userException)
            {
                throw new TenantException("Exception while updating user details for tenant.", userException);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while updating tenant details.", exception);
            }
        }

        /// <summary>
        /// Gets the tenant details by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Tenant</returns>
        public Tenant GetTenantDetailsByTenantId(string tenantId)
        {
            // Chooses the operational tenant passed to the data layer. For example, if the caller
            // belongs to tenant T and asks for T, T's parent code is used, or an empty string when
            // T has no parent. If the caller asks for a child C, T is used. An id matching the
            // product admin id in any letter case maps to that id itself. Both comparisons ignore
            // case.
            Guard.NullOrEmpty("tenantId", tenantId);

            string operationalTenantId = string.Empty;
            if (tenantId.Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase))
            {
                operationalTenantId = ProductAdminConstants.ProductAdminTenantId;
            }
            else if (tenantId.Equals(UserIdentity.TenantID, StringComparison.OrdinalIgnoreCase))
            {
                TenantDetails parentDetails = ServiceLocator.Resolve<ITenantRelationService>().GetParentTenant(tenantId);
                operationalTenantId = parentDetails != null ? parentDetails.TenantCode : string.Empty;
            }
            else
            {
                operationalTenantId = UserIdentity.TenantID;
            }

            // The private helper checks the cache by tenant id alone, so on a cache hit the
            // operational id chosen above has no effect on the result.
            return GetTenantDetailsByTenantId(tenantId, operationalTenantId);
        }

        /// <summary>
        /// Gets the all tenant details.
        /// </summary>
        /// <returns>Returns all the Tenant Details.</returns>
        public List<TenantDetails> GetAllTenantDetails()
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Reading the tenant list requires only the ViewTenant privilege; there is no
            // per-tenant scope check, unlike the id-based GetTenantDetails overload.
            if (!acessControl.CheckPrivilege(PrivilegeConstants.ViewTenant))
            {
                throw new UnauthorizedAccessException("Permission to access GetAllTenantInfo method is denied.");
            }

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                // This method differs from GetTenantDetails() only in the Status flag it sends
                // (false here, true there); the data layer decides what that flag filters. The
                // search is scoped to the caller's tenant.
                DataSearchRequest sr = new DataSearchRequest(new TenantDetailsSearchCondition { Status = false }, UserIdentity.TenantID);
                Dictionary<string, TenantDetails> tenantData = tenantDetailsDAL.GetTenantDetails(sr);
                // An empty or null result is returned as null rather than as an empty list, so
                // callers must test for null.
                if (tenantData != null && tenantData.Count > 0)
                {
                    return tenantData.Values.ToList();
                }
                return null;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets all active tenant details.
        /// Returns all the tenant details whose status is true.
        /// </summary>
        /// <returns>Returns all active tenant details</returns>
        public Dictionary<string, TenantDetails> GetAllActiveTenantDetails()
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!acessControl.CheckPrivilege(PrivilegeConstants.ViewTenant))
            {
                throw new UnauthorizedAccessException("Permission to access GetAllTenantInfo method is denied.");
            }

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                DataSearchRequest sr = new DataSearchRequest(new TenantDetailsSearchCondition { Status = true }, UserIdentity.TenantID);
                // Unlike the list-returning variants, the data-layer dictionary is returned as it
                // is, so it may be empty or null; the keys are whatever the data layer uses.
                return tenantDetailsDAL.GetTenantDetails(sr);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets all active tenant details.
        /// Returns all the active tenant details
        /// </summary>
        /// <returns>Returns all tenant details</returns>
        public List<TenantDetails> GetTenantDetails()
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!acessControl.CheckPrivilege(PrivilegeConstants.ViewTenant))
            {
                throw new UnauthorizedAccessException("Permission to access GetAllTenantInfo method is denied.");
            }

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                // This is the same search as GetAllActiveTenantDetails, flattened to a list, with
                // null in place of an empty result.
                DataSearchRequest sr = new DataSearchRequest(new TenantDetailsSearchCondition { Status = true }, UserIdentity.TenantID);
                Dictionary<string, TenantDetails> tenantData = tenantDetailsDAL.GetTenantDetails(sr);

                if (tenantData != null && tenantData.Count > 0)
                {
                    return tenantData.Values.ToList();
                }

                return null;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets all tenant details based on the given tenant ids
        /// </summary>
        /// <param name="tenantIds">List of tenant ids</param>
        /// <returns>Returns the tenant details</returns>
        public Dictionary<string, TenantDetails> GetTenantDetails(string[] tenantIds)
        {
            // The array must be non-null and non-empty; each id is then checked separately.
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);

            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Each id gets its own tenant-scoped View check, and the first denial aborts the whole
            // call before any data is read, so a partial result is never returned.
            foreach (string tenantId in tenantIds)
            {
                if (!acessControl.CheckTenantAccessWithTenantScope(
                    UserIdentity.UserId,
                    PrivilegeConstants.ViewTenant,
                    tenantId,
                    new TenantDetails().EntityIdentifier,
                    FetchType.View,
                    UserIdentity.TenantID))
                {
                    throw new UnauthorizedAccessException("Permission to access GetTenantDetails method is denied.");
                }
            }

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                // All ids passed the access check, so the full array goes to the data layer in one
                // call.
                return tenantDetailsDAL.GetTenantDetails(tenantIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenant detail for the specified tenant ids based on the parent tenant
        /// </summary>
        /// <param name="tenantIds">Tenant ids</param>
        /// <returns></returns>
        public Dictionary<string, TenantDetails> GetTenantDetailsForShareUsers(string[] tenantIds)
        {
            // The array must be non-null and non-empty; the lookup itself is left to the data
            // layer.
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));
                return tenantDetailsDAL.GetTenantDetailsForShareUsers(tenantIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenants that in trial mode.
        /// </summary>
        /// <returns>Returns the tenants that are in Trial mode</returns>
        public Dictionary<string, TenantDetails> GetTenantsInTrial()
        {
            // Only the immediate children of the caller's tenant are considered. The method
            // returns null when there are none, and an empty dictionary when children exist but
            // none qualify, so callers should handle both.
            Dictionary<string, TenantDetails> children = ServiceLocator.Resolve<ITenantRelationService>().GetAllImmediateChildTenants(UserIdentity.TenantID);
            if (children == null || children.Count == 0)
            {
                return null;
            }

            // The ApprovalStatus comparison is ordinal and case-sensitive and calls Equals on the
            // value, so every child must carry a non-null ApprovalStatus.
            IEnumerable<TenantDetails> approvedTenants
                = children.Values.Where(t => t.ApprovalStatus.Equals("Approved"));

            ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();

            Dictionary<string, TenantDetails> trialTenants = new Dictionary<string, TenantDetails>();
            foreach (TenantDetails tenant in approvedTenants)
            {
                string tenantId = tenant.TenantCode;
                // The active license is tried first, then the inactive one; a tenant with neither
                // is skipped.
                TenantLicense license = licenseService.GetTenantLicense(tenantId);
                if (license == null)
                {
                    license = licenseService.GetInActiveTenantLicense(tenantId);
                }

                if (license != null)
                {
                    // A tenant is added only when its license has a TrialEndDate earlier than the
                    // current local time. For example, an end date of yesterday is included, while
                    // tomorrow's date or no end date at all is excluded.
                    if (license.TrialEndDate.HasValue)
                    {
                        if (license.TrialEndDate.Value < DateTime.Now)
                        {
                            trialTenants.Add(tenantId, tenant);
                        }
                    }
                }
            }

            return trialTenants;
        }

        /// <summary>
        /// Gets the tenant details by tenant URL.
        /// </summary>
        /// <param name="tenantUrl">The tenant URL.</param>
        /// <returns>Returns tenant details based on tenant URL</returns>
        public TenantDetails GetTenantDetailsByURL(string tenantUrl)
        {
            Guard.NullOrEmpty("tenantUrl", tenantUrl);

            try
            {
                // A cache-aside lookup keyed by the exact URL string; the data layer is queried
                // only on a cache miss.
                TenantDetails tenantDetails = TenantCacheService.GetTenantDetailsFromCache(tenantUrl);
                if (tenantDetails == null)
                {
                    ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                    tenantDetails = tenantDetailsDAL.GetTenantDetailsByURL(tenantUrl);

                    // Unknown URLs are cached as a placeholder with TenantCode "NA", so repeated
                    // hits on a URL that matches no tenant are answered from the cache instead of
                    // the database.
                    if (tenantDetails == null)
                    {
                        tenantDetails = new TenantDetails { TenantCode = "NA" }; //For garbage url hits
                    }

                    TenantCacheService.AddTenantDetailsToCache(tenantUrl, tenantDetails);
                }

                // The placeholder is turned back into null here. A lookup of an unknown URL
                // therefore returns null on both the first and later calls, while only the first
                // one reaches the database.
                if (tenantDetails != null && tenantDetails.TenantCode == "NA")
                {
                    return null;
                }

                return tenantDetails;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting the tenant details.", exception);
            }
        }

        /// <summary>
        /// Searches the tenant details.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns>Returns searched Tenant details</returns>
        public TenantDetailsSearchResult SearchTenantDetails(TenantDetailsSearchCondition condition)
        {
            Guard.Null("condition", condition);

            // approval status check
            if (condition.ApprovalStatus != null)
            {
                // The ApprovalStatus values are compared ordinally and case-sensitively, so
                // "approved" is rejected here, whereas UpdateApprovalStatus ignores case. A null
                // ApprovalStatus collection skips the check.
                foreach (string statusValue in condition.ApprovalStatus)
                {
                    if (statusValue != "Approved" &&
                        statusValue != "Rejected" &&
                        statusValue != "WaitingForApproval")
                    {
                        throw new ArgumentException("condition.ApprovalStatus values are invalid! Use TenantApprovalStatus class to assign values.");
                    }
                }
            }

            // A URL filter is optional, but when given it must pass Util.ValidateURL; an invalid
            // value raises an ArgumentException before any query runs.
            if (!string.IsNullOrEmpty(condition.Url))
            {
                if (!Util.ValidateURL(condition.Url))
                {
                    throw new ArgumentException("The Url in the search condition is invalid", "condition.Url");
                }
            }

            try
            {
                ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();
                // An empty Guid means no parent was chosen, and the search falls back to the
                // caller's tenant. Otherwise Guid.ToString produces the lowercase hyphenated form,
                // which becomes the tenant scope of the request.
                string tenantId = condition.ParentTenantId != Guid.Empty
                    ? condition.ParentTenantId.ToString()
                    : UserIdentity.TenantID;

                DataSearchRequest sr = new DataSearchRequest(condition, tenantId);
                Dictionary<string, Tenant> tenantData = tenantDAL.Search(sr);
                // Country names are filled into the Tenant objects held by the result dictionary,
                // because the list holds the same references; null is passed for an empty result
                // and the helper returns at once.
                AssignCountryNames(tenantData == null || tenantData.Count == 0 ? null : tenantData.Values.ToList());
                // TotalCount is read from the request after Search, so the data layer reports the
                // total through the request object. Items may be null or empty.
                return new TenantDetailsSearchResult { Items = tenantData, TotalCount = sr.TotalCount };
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while searching tenant details", exception);
            }
        }

        /// <summary>
        /// Searches all tenant details.This method not applicable for ProductAdmin
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <returns>Returns the list of Tenant details for the given search value</returns>
        public List<Tenant> SearchAllTenantDetails(string searchValue)
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // The privilege is checked before the argument, so an unauthorized caller gets an
            // access error even when the search value is empty.
            if (!acessControl.CheckPrivilege(PrivilegeConstants.SearchTenant))
            {
                throw new UnauthorizedAccessException("Permission to access this method is denied.");
            }

            if (string.IsNullOrEmpty(searchValue))
            {
                throw new ArgumentException("SearchString is null or Empty", "searchString");
            }

            // A false status is sent with the search text; the data layer decides what that flag
            // filters.
            return SearchTenantInfoDetails(searchValue, false);
        }

        /// <summary>
        /// Gets the tenant info details.
        /// </summary>
        /// <returns>Restuns the tenant details associated with this tenant scope</returns>
        public List<Tenant> GetTenantInfoDetails()
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!acessControl.CheckPrivilege(PrivilegeConstants.ViewTenant))
            {
                throw new UnauthorizedAccessException("Permission to access this method is denied.");
            }

            // Same search as GetAllTenantInfoDetails with no search text, differing only in the
            // Status flag being true.
            return SearchTenantInfoDetails(string.Empty, true);
        }

        /// <summary>
        /// Gets all tenant info details.
        /// </summary>
        /// <returns>Returns all the tenant details</returns>
        public List<Tenant> GetAllTenantInfoDetails()
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!acessControl.CheckPrivilege(PrivilegeConstants.ViewTenant))
            {
                throw new UnauthorizedAccessException("Permission to access this method is denied.");
            }

            return SearchTenantInfoDetails(string.Empty, false);
        }

        /// <summary>
        /// Deletes the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public void DeleteTenant(string tenantId)
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Deletion needs a tenant-scoped DeleteTenant privilege with the Delete fetch type,
            // checked for the caller against the target tenant.
            if (!acessControl.CheckTenantAccessWithTenantScope(
                        UserIdentity.UserId,
                        PrivilegeConstants.DeleteTenant,
                        tenantId,
                        new TenantDetails().EntityIdentifier,
                        FetchType.Delete,
                        UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access this method is denied.");
            }

            // Only null is rejected here; PermanentDeleteTenant also rejects an empty id.
            Guard.Null("tenantId", tenantId);

            try
            {
                ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();

                // The tenant is fetched before deleting because the cache eviction after the
                // commit needs its stored URL and code string; a missing tenant throws a
                // TenantException that the catch below does not wrap.
                DataFetchRequest fetchRequest = new DataFetchRequest(tenantId);
                Tenant tenantDetails = tenantDAL.Fetch(fetchRequest);

                if (tenantDetails == null)
                {
                    throw new TenantException("Tenant Not Found for the given tenantId!");
                }

                TransactionOptions transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                };

                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    IPreProcessorProvider preProcessorProvider = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);
                    if (preProcessorProvider != null)
                    {
                        // The delete processors receive only the tenant id, with a null entity and
                        // null arguments, unlike the update processors, which receive the tenant
                        // and license.
                        if (!preProcessorProvider.PreProcessorDelete(tenantId, null, null))
                        {
                            throw new TenantException("Pre processor deleted not successfully.");
                        }
                    }

                    // The delete request carries only the id; the permanent delete, by contrast,
                    // passes the fetched tenant.
                    DataDeleteRequest dr = new DataDeleteRequest(tenantId, null);

                    // SoftDelete is used here, while PermanentDeleteTenant calls Delete and also
                    // removes the module configuration settings.
                    tenantDAL.SoftDelete(dr);

                    IPostProcessorProvider postProcessorProvider = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    if (postProcessorProvider != null)
                    {
                        if (!postProcessorProvider.PostProcessorDelete(tenantId, null, null))
                        {
                            throw new TenantException("Post Processor deleted not successfully.");
                        }
                    }

                    // If any step above throws, Complete is skipped and the exception leaves the
                    // method before the cache eviction below, so the caches keep the tenant.
                    scope.Complete();
                }

                // Cache eviction runs after the using block has disposed the scope, that is, after
                // the commit, and uses the URL and code string read before deletion.
                TenantCacheService.RemoveTenantFromCache(tenantId);
                TenantCacheService.RemoveTenantUrlCache(tenantDetails.TenantDetails.URL);
                TenantCacheService.RemoveTenantIdFromCache(tenantDetails.TenantDetails.TenantCodeString);
                TenantCacheService.RemoveTenantDetailsFromCache(tenantDetails.TenantDetails.TenantCodeString);

                // Clear the tenant types for the specified tenant
                TenantTypesService.RemoveFromCache(tenantId);

                TenantRelationCacheService.ClearAllRelationCache();
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while deleting tenant details.", exception);
            }
        }

        /// <summary>
        /// Permanents the delete tenant.
        /// This operation deletes the tenant permanently from the database
        /// So use it with careful
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public void PermanentDeleteTenant(string tenantId)
        {
            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!acessControl.CheckTenantAccessWithTenantScope(
                        UserIdentity.UserId,
                        PrivilegeConstants.DeleteTenant,
                        tenantId,
                        new TenantDetails().EntityIdentifier,
                        FetchType.Delete,
                        UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access this method is denied.");
            }

            // Unlike DeleteTenant, an empty id is rejected as well as null.
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();

                DataFetchRequest fetchRequest = new DataFetchRequest(tenantId);
                Tenant tenantDetails = tenantDAL.Fetch(fetchRequest);

                if (tenantDetails == null)
                {
                    throw new TenantException("Tenant Not Found for the given tenantId!");
                }

                TransactionOptions transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                };

                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    IPreProcessorProvider preProcessorProvider = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);
                    if (preProcessorProvider != null)
                    {
                        // Permanent deletion calls separate processor hooks from soft deletion, so
                        // a provider can react differently to each.
                        if (!preProcessorProvider.PreProcessorPermanentDelete(tenantId, null, null))
                        {
                            throw new TenantException("Pre Processor permanent deleted not successfully.");
                        }
                    }

                    // Delete the configuration settings for the Tenant
                    IModuleConfigurationSettingService moduleConfigurationSettingService = ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService)));
                    // The tenant's module configuration settings are deleted inside the same scope
                    // as the tenant delete, before the tenant row itself is removed.
                    moduleConfigurationSettingService.DeleteModuleConfigurationSetting(tenantId);

                    // Permanent deletion of tenant completly
                    DataDeleteRequest dr = new DataDeleteRequest(tenantId, tenantDetails);

                    tenantDAL.Delete(dr);

                    IPostProcessorProvider postProcessorProvider = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    if (postProcessorProvider != null)
                    {
                        if (!postProcessorProvider.PostProcessorPermanentDelete(tenantId, null, null))
                        {
                            throw new TenantException("Post Processor permanent deleted not successfully.");
                        }
                    }

                    scope.Complete();
                }

                // Same cache eviction as for soft delete, also after the commit.
                TenantCacheService.RemoveTenantFromCache(tenantId);
                TenantCacheService.RemoveTenantUrlCache(tenantDetails.TenantDetails.URL);
                TenantCacheService.RemoveTenantIdFromCache(tenantDetails.TenantDetails.TenantCodeString);
                TenantCacheService.RemoveTenantDetailsFromCache(tenantDetails.TenantDetails.TenantCodeString);

                // Clear the tenant types for the specified tenant
                TenantTypesService.RemoveFromCache(tenantId);
                TenantRelationCacheService.ClearAllRelationCache();
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while deleting tenant details.", exception);
            }
        }

        /// <summary>
        /// Gets the number of tenants.
        /// </summary>
        /// <param name="packageIds">Package id</param>
        /// <returns>Returns number of tenants</returns>
        public Dictionary<string, Dictionary<int, int>> GetNumberOfTenants(string[] packageIds)
        {
            // Here the argument guard runs before the privilege check, the reverse of
            // SearchAllTenantDetails.
            Guard.NullOrEmptyEnumerable("packageIds", packageIds);

            // Access Control
            IAccessControlService acessControl
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!acessControl.CheckPrivilege(PrivilegeConstants.ViewTenant))
            {
                throw new UnauthorizedAccessException("Permission to access this method is denied.");
            }

            try
            {
                ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();

                // The nested dictionary is returned exactly as the data layer builds it.
                return tenantDAL.GetNumberOfTenants(packageIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting number of tenant.", exception);
            }
        }

        /// <summary>
        /// Gets the Tenant ID from Tenant Code.
        /// </summary>
        /// <param name="tenantCode">The Tenant Code.</param>
        /// <returns>Returns the Tenant ID from the tenant code</returns>
        public string GetTenantIdFromTenantCode(string tenantCode)
        {
            Guard.NullOrEmpty("tenantCode", tenantCode);

            try
            {
                // Cache-aside lookup from code string to tenant id. The result is cached even when
                // it is empty, but an empty id fails the IsNullOrEmpty test on the next call, so
                // unknown codes reach the database every time.
                string tenantId = TenantCacheService.GetTenantIdFromCache(tenantCode);
                if (string.IsNullOrEmpty(tenantId))
                {
                    ITenantDetailsDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                    tenantId = tenantDAL.GetTenantIdFromTenantCode(tenantCode);
                    TenantCacheService.AddTenantIdToCache(tenantCode, tenantId);
                }
                return tenantId;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant id from the tenant code string.", exception);
            }
        }

        /// <summary>
        /// Updates the approval status.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="approvalStatus">The approval status.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed: validated")]
        public void UpdateApprovalStatus(string tenantId, string approvalStatus)
        {
            // Both values must be non-empty before the status is compared against the three
            // allowed names.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("approvalStatus", approvalStatus);

            // Validation ignores letter case, and the status string is passed on to the data layer
            // exactly as given.
            if (!approvalStatus.Equals("Approved", StringComparison.OrdinalIgnoreCase) &&
                !approvalStatus.Equals("Rejected", StringComparison.OrdinalIgnoreCase) &&
                !approvalStatus.Equals("WaitingForApproval", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("approvalStatus value should one from the TenantApprovalStatus class constant.");
            }

            try
            {
                // Callers outside the GR$Product_Admin role may change the status only of a tenant
                // found among the skip-level children of their own tenant; the product admin role
                // skips this check. The UnauthorizedAccessException thrown here is not wrapped by
                // the catch below.
                if (!UserIdentity.IsInRole("GR$Product_Admin"))
                {
                    Dictionary<string, TenantDetails> currentTenantRelations = ((ITenantRelationService)ServiceLocator.GetServiceImplementation(typeof(ITenantRelationService))).GetAllSkipLevelChildTenants(UserIdentity.TenantID);
                    if (currentTenantRelations == null || !currentTenantRelations.ContainsKey(tenantId))
                    {
                        throw new UnauthorizedAccessException("Permission to Update Approval Status is denied.");
                    }
                }

                // The tenant is read through the cache-first helper with the product admin id as
                // the operational tenant, bypassing the caller-based operational id logic of the
                // public overload.
                Tenant tenant = getTenantDetailsByTenantId(tenantId, ProductAdminConstants.ProductAdminTenantId);
                if (tenant == null)
                {
                    throw new ArgumentException("Tenant not found! Invalid tenantId. TenantId: " + tenantId);
                }

                ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();
                // The active license is tried first, then the inactive one; a tenant without
                // either cannot change status.
                TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId); //Is the tenant license active

                if (tenantLicense == null)
                {
                    tenantLicense = licenseService.GetInActiveTenantLicense(tenantId); //Is the tenant license in active
                }

                if (tenantLicense == null)
                {
                    throw new ArgumentException("Tenant does not have valid license. TenantId: " + tenantId);
                }

                // Only approval checks the user usage limit, against the tenant's parent. It
                // passes 0 as the count, where provisioning passes 1 against the operational
                // tenant.
                if (approvalStatus.Equals("Approved", StringComparison.OrdinalIgnoreCase))
                {
                    //// Check the user usage license limits.
                    string parentTenantId = tenant.TenantDetails.ParentTenantId;
                    string usageStatus = licenseService.ValidateUsageLicense(null, "User", 0, parentTenantId);
                    if (usageStatus == UsageStatus.Fail.ToString())
                    {
                        throw new LicenseLimitException("User usage limit exceed. Tenant cannot be approved!");
                    }
                }

                // The pre-processor, the status write, the cache eviction, the post-processor, the
                // event and the mail all run inside one ReadCommitted scope.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
                {
                    // approvalStatus goes through params, so the processor receives the argument
                    // array [approvalStatus, tenantLicense].
                    ExecutePreProcessor(tenant, tenantLicense, EntityOperation.Update, approvalStatus);

                    ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                    tenantDetailsDAL.UpdateApprovalStatus(tenantId, approvalStatus);

                    // The tenant cache entry and the relation cache are cleared before Complete,
                    // so a concurrent read may reload the old status before the commit.
                    TenantCacheService.RemoveTenantFromCache(tenantId);
                    TenantRelationCacheService.ClearAllRelationCache();

                    ExecutePostProcessor(tenant, tenantLicense, EntityOperation.Update, approvalStatus);

                    IEventRegister eventPublisher = ServiceLocator.Resolve<IEventRegister>();
                    // The comparison ignores case, so any status other than Approved,
                    // WaitingForApproval included, registers the second event and calls the mail
                    // helper with true.
                    if (approvalStatus.Equals("Approved", StringComparison.OrdinalIgnoreCase))
                    {
                        eventPublisher.RegisterEvent(
                            new Event
                            {
                                EventId = "fa9980ec-36a6-e111-98c8-000000000000",
                                TenantId = UserIdentity.TenantID,
                                UserId = UserIdentity.UserId,
                                SubjectType = "Tenant",
                                SubjectId = tenant.TenantDetails.TenantCode,
                                SubjectXmlValue = tenant.SerializeToXml(),
                                ContextId = tenantLicense.TenantLicenseCode,
                                ContextType = "TenantLicense",
                                ContextXmlValue = tenantLicense.SerializeToXml()
                            });
                        //// Approved
                        SendEmailHelper.SendWelcomeRejectedMail(tenant, tenantLicense, false);
                    }
                    else
                    {
                        eventPublisher.RegisterEvent(
                            new Event
                            {
                                EventId = "20ddf1ef-3aa6-e111-98c8-000000000000",
                                TenantId = UserIdentity.TenantID,
                                UserId = UserIdentity.UserId,
                                SubjectType = "Tenant",
                                SubjectId = tenant.TenantDetails.TenantCode,
                                SubjectXmlValue = tenant.SerializeToXml(),
                                ContextId = tenantLicense.TenantLicenseCode,
                                ContextType = "TenantLicense",
                                ContextXmlValue = tenantLicense.SerializeToXml()
                            });
                        //// Rejected
                        SendEmailHelper.SendWelcomeRejectedMail(tenant, tenantLicense, true);
                    }
                    // Complete is reached only after the event is registered and the mail helper
                    // has returned; an exception from either leaves the status change uncommitted.
                    scope.Complete();
                }
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while updating approval status.", exception);
            }
        }

        /// <summary>
        /// Gets the unmapped tenant details for the specified role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns>Returns the tenants by role based on the role id</returns>
        public Dictionary<string, TenantDetails> GetTenantsByRole(string roleId)
        {
            // Only null is rejected here, so an empty role id reaches the data layer.
            Guard.Null("roleId", roleId);

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                return tenantDetailsDAL.GetTenantsByRole(roleId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenant details based on the role ids.
        /// </summary>
        /// <param name="roleIds">Role Ids.</param>
        /// <returns>Returns the tenants based on the role ids</returns>
        public Dictionary<string, TenantDetails> GetTenantsByRoles(string[] roleIds)
        {
            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                // There is no guard: a null or empty array is passed straight to the data layer.
                return tenantDetailsDAL.GetTenantsByRoles(roleIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Updates the role tenants.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        public void UpdateRoleTenants(string roleId, string[] tenantIds)
        {
            Guard.Null("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);
            // The data access object is resolved before the try, so a resolution failure is not
            // wrapped as TenantException.
            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

            try
            {
                // The current mapping is turned into a removal set. For example, if the role now
                // maps tenants {A, B, C} and the new list is {B, D}, removing the listed ids
                // leaves {A, C} to unmap, and B and D are then written as the role's tenants.
                Dictionary<string, TenantDetails> existingTenants = GetTenantsByRole(roleId);

                if (existingTenants != null && existingTenants.Count > 0)
                {
                    foreach (string tenant in tenantIds)
                    {
                        if (existingTenants.Keys.Contains(tenant))
                        {
                            existingTenants.Remove(tenant);
                        }
                    }
                }

                TransactionOptions transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                };


                // The removal and the write share one scope, so the role never ends up half
                // updated if either step fails.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    if (existingTenants != null && existingTenants.Count > 0)
                    {
                        // Goes through the public DeleteRoleTenants method, so its guards run
                        // again, and any DbException it raises is already wrapped as
                        // TenantException, which this method's catch does not wrap a second time.
                        this.DeleteRoleTenants(roleId, existingTenants.Keys.ToArray());
                    }
                    if (tenantIds != null && tenantIds.Length > 0)
                    {
                        tenantDetailsDAL.UpdateRoleTenants(roleId, tenantIds);
                    }

                    scope.Complete();
                }
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while updating role tenant details", exception);
            }
        }

        /// <summary>
        /// Deletes the role tenants.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        public void DeleteRoleTenants(string roleId, string[] tenantIds)
        {
            // Unlike UpdateRoleTenants, which rejects only null, this method also rejects an empty
            // role id.
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);

            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
            try
            {
                tenantDetailsDAL.DeleteRoleTenants(roleId, tenantIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while deleting role tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the un mapped tenants for the specified User role.
        /// </summary>
        /// <param name="userRoleId">The User role id.</param>
        /// <returns>Returns tenant details by user roles</returns>
        public Dictionary<string, TenantDetails> GetTenantsByUserRole(string userRoleId)
        {
            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                // Passed straight to the data layer with no guard on userRoleId.
                return tenantDetailsDAL.GetTenantsByUserRole(userRoleId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenant details for the specified user id and role id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns>Returns Tenant details based on UserId, roleId</returns>
        /// <exception cref="TenantException"></exception>
        public Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId)
        {
            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

                // The GR$Product_Admin role, matched ordinally and case-sensitively, maps to every
                // active tenant through GetAllActiveTenantDetails, which itself enforces the
                // ViewTenant privilege. A null roleId would fail on this call before the data
                // layer is reached.
                if (roleId.Equals("GR$Product_Admin"))
                {
                    return GetAllActiveTenantDetails();
                }

                // For every other role, the tenants come from the user and role mapping in the
                // data layer.
                return tenantDetailsDAL.GetTenantsByUserRole(userId, roleId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenants by user roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns>Returns Tenant details for given UserRoles and UserId</returns>
        /// <exception cref="TenantException"></exception>
        [Obsolete("Use the GetStratifiedTenantsByUser API instead")]
        public Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds)
        {
            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

                // If any role in the array is GR$Product_Admin, the user-specific mapping is
                // skipped and all active tenants are returned, subject to the ViewTenant check.
                if (roleIds != null && roleIds.Contains("GR$Product_Admin"))
                {
                    return GetAllActiveTenantDetails();
                }

                return tenantDetailsDAL.GetTenantsByUserRoles(userId, roleIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Returns the tenants a user reaches through their roles. It first asks the user and role
        /// mapping without the product admin role, then falls back to the role-level mapping with
        /// all roles; the tenantId parameter is not read.
        /// </summary>
        public Dictionary<string, TenantDetails> GetStratifiedTenantsByUser(string userId, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);

            try
            {
                // The roles come from the role service; with none, the method returns null without
                // touching the tenant data layer.
                string[] roleIds = ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUserRoles(userId);

                if (roleIds == null || roleIds.Length == 0)
                {
                    return null;
                }

                //get the stratification only with user roles
                List<string> nonPaUserRoles = roleIds.ToList();
                // The product admin role is removed, so the call below cannot take the
                // all-active-tenants shortcut. For example, roles [GR$Product_Admin, R1] query the
                // user mapping with [R1]; if only the product admin role exists, an empty array is
                // sent.
                nonPaUserRoles.RemoveAll(x => x.Equals("GR$Product_Admin", StringComparison.Ordinal));
                Dictionary<string, TenantDetails> tenantDetails = GetTenantsByUserRoles(userId, nonPaUserRoles.ToArray());

                if (tenantDetails == null || tenantDetails.Count == 0)
                {
                    // The fallback uses the unfiltered roles, the product admin role included, so
                    // role-level mappings for every role are consulted.
                    tenantDetails = GetTenantsByRoles(roleIds);
                }

                return tenantDetails;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenants by user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>Returns tenant details given for a particular user id</returns>
        /// <exception cref="TenantException"></exception>
        [Obsolete("Use the GetStratifiedTenantsByUser API instead")]
        public Dictionary<string, TenantDetails> GetTenantsByUser(string userId)
        {
            try
            {
                Dictionary<string, TenantDetails> tenantDetails = null;
                // Unlike the stratified method, the product admin role is not removed here, so
                // holding it returns all active tenants.
                string[] userRoleIds = ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUserRoles(userId);

                tenantDetails = GetTenantsByUserRoles(userId, userRoleIds);

                if (tenantDetails == null || tenantDetails.Count == 0)
                {
                    // If the user-specific mapping yields nothing, the method falls back to
                    // tenants mapped to the roles themselves.
                    tenantDetails = GetTenantsByRoles(userRoleIds);
                }

                return tenantDetails;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenants for current user.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Use the GetStratifiedTenantsByUser API instead")]
        public Dictionary<string, TenantDetails> GetTenantsForCurrentUser()
        {
            try
            {
                // Same two-step lookup as GetTenantsByUser, using the ambient caller's id and
                // roles instead of a role-service query.
                Dictionary<string, TenantDetails> tenantDetails = GetTenantsByUserRoles(UserIdentity.UserId, UserIdentity.Roles);

                if (tenantDetails == null || tenantDetails.Count == 0)
                {
                    tenantDetails = GetTenantsByRoles(UserIdentity.Roles);
                }

                return tenantDetails;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the role wise tenants by user roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds)
        {
            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                // Passed straight to the data layer with no argument guards; the outer key of the
                // result comes from the data layer.
                return tenantDetailsDAL.GetRoleWiseTenantsByUserRoles(userId, roleIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the other tenant user roles by tenant and user id.
        /// </summary>
        /// <param name="otherTenantId">The other tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>Returns the user roles with the current user id that are selected from the other tenant</returns>
        public IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId)
        {
            // Both ids must be non-empty; the roles the user holds in the other tenant come from
            // the data layer.
            Guard.NullOrEmpty("otherTenantId", otherTenantId);
            Guard.NullOrEmpty("userId", userId);

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                return tenantDetailsDAL.GetOtherTenantUserRolesByTenantAndUserId(otherTenantId, userId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while fetching the User Roles by Tenant and User Id", exception);
            }
        }

        /// <summary>
        /// Gets the other tenant user roles by tenant and user id.
        /// </summary>
        /// <param name="otherTenantIds">The other tenant ids.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>Returns the other tenant details with the user assigned roles for the specified user id</returns>
        public IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId)
        {
            // The array form returns the role lists keyed as the data layer builds them, one entry
            // per tenant it finds.
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("otherTenantIds", otherTenantIds);

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                return tenantDetailsDAL.GetOtherTenantUserRolesByTenantAndUserId(otherTenantIds, userId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while fetching the User Roles by Tenant and User Id", exception);
            }
        }

        /// <summary>
        /// Inserts the user role tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public string InsertUserRoleTenantMapping(string userId, string roleId, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                // Returns whatever identifier the data layer produces for the new mapping.
                return ((ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL)))
                    .InsertUserRoleTenantMapping(userId, roleId, tenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while mapping tenant and user roles", exception);
            }
        }

        /// <summary>
        /// Updates the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        public void UpdateUserRoleTenants(string userId, string roleId, string[] tenantIds)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);

            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

            try
            {
                // The existing tenants come from GetTenantsByUserRole(userId, roleId). For the
                // GR$Product_Admin role that is every active tenant, so every active tenant not in
                // tenantIds is passed to the delete step.
                Dictionary<string, TenantDetails> existingTenants = this.GetTenantsByUserRole(userId, roleId);

                if (existingTenants != null && existingTenants.Count > 0)
                {
                    // Same set difference as in UpdateRoleTenants: the tenants left in
                    // existingTenants are the ones to unmap, while all of tenantIds are written
                    // afterwards.
                    foreach (string tenant in tenantIds)
                    {
                        if (existingTenants.Keys.Contains(tenant))
                        {
                            existingTenants.Remove(tenant);
                        }
                    }
                }

                TransactionOptions transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                };

                // Unmapping and writing run in one scope, so the user's mapping for this role
                // changes all at once or not at all.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    if (existingTenants != null && existingTenants.Count > 0)
                    {
                        this.DeleteUserRoleTenants(userId, roleId, existingTenants.Keys.ToArray());
                    }
                    if (tenantIds != null && tenantIds.Length > 0)
                    {
                        tenantDetailsDAL.UpdateUserRoleTenants(userId, roleId, tenantIds);
                    }

                    scope.Complete();
                }
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while updating user role tenant details", exception);
            }
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        public void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);

            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
            try
            {
                tenantDetailsDAL.DeleteUserRoleTenants(userId, roleId, tenantIds);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while deleting user role tenant details", exception);
            }
        }

        /// <summary>
        /// Permanently deletes the specified User Role to Tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id to which the Role is mapped.</param>
        /// <remarks>This will physically delete and cannot be reverted. Use this only if you are sure to delete from storage.</remarks>
        public void DeleteUserRoleAndTenantMapping(string userId, string roleId, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Both removals run in one scope: the tenant mapping first, then the role
                // assignment made for that tenant, so neither remains without the other once the
                // scope commits.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
                {
                    // Goes through the public overload, so its guards run again and a DbException
                    // arrives already wrapped as TenantException.
                    DeleteUserRoleTenants(userId, roleId, new string[] { tenantId });
                    ServiceLocator.Resolve<IRoleService>().DeleteUserRoleAssignedByTenant(userId, new string[] { roleId }, tenantId);

                    scope.Complete();
                }
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while deleting user role tenant details", exception);
            }
        }

        /// <summary>
        /// Deletes the User Role from mapping with the specified tenantId.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantId">The specific tenant id.</param>
        public void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("roleIds", roleIds);
            Guard.NullOrEmpty("tenantId", tenantId);

            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
            try
            {
                // Removes several roles' mappings for a single tenant, the reverse shape of the
                // tenantIds overload.
                tenantDetailsDAL.DeleteUserRoleTenants(userId, roleIds, tenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while deleting user role tenant details", exception);
            }
        }

        /// <summary>
        /// Gets the tenant details by tenant id and current active tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="operationalTenantId">The current active tenant id.</param>
        /// <returns>Returns the tenant details</returns>
        public Tenant GetTenantDetailsByTenantId(string tenantId, string operationalTenantId)
        {
            // The public entry point for an explicit operational tenant: it skips the caller-based
            // choice made by the one-argument overload and goes straight to the cache-first
            // helper.
            return getTenantDetailsByTenantId(tenantId, operationalTenantId);
        }

        /// <summary>
        /// Gets the other tenant user roles by tenant and user id.
        /// </summary>
        /// <param name="otherTenantId">The other tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns>Returns the roles of the other tenant for the current user which is related with the roleAssigingTenantId specified</returns>
        public IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(
            string otherTenantId,
            string userId,
            string roleAssigningTenantId)
        {
            Guard.NullOrEmpty("otherTenantId", otherTenantId);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleAssigningTenantId", roleAssigningTenantId);

            try
            {
                // Narrows the lookup to roles assigned by roleAssigningTenantId; all three ids
                // must be non-empty.
                ITenantDetailsDAL tenantDetailsDAL = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));
                return tenantDetailsDAL.GetOtherTenantUserRolesByTenantAndUserId(otherTenantId, userId, roleAssigningTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while fetching the other tenant roles based on the given role assigned tenand id", exception);
            }
        }

        /// <summary>
        /// Gets the other tenant user roles by tenant and user id.
        /// </summary>
        /// <param name="otherTenantIds">The other tenant ids.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns>Returns the tenants related to the current tenant related with the roleAssigningTenantId</returns>
        public IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(
            string[] otherTenantIds, 
            string userId, 
            string roleAssigningTenantId)
        {
            Guard.NullOrEmptyEnumerable("otherTenantIds", otherTenantIds);
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleAssigningTenantId", roleAssigningTenantId);

            try
            {
                // The array form of the previous lookup, with the same narrowing by assigning
                // tenant.
                ITenantDetailsDAL tenantDetailsDAL = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));
                return tenantDetailsDAL.GetOtherTenantUserRolesByTenantAndUserId(otherTenantIds, userId, roleAssigningTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while fetching the other tenants based on the given role assigned tenant id", exception);
            }
        }

        /// <summary>
        /// Gets the tenants by user role.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        /// <returns>Returns the tenant details</returns>
        public Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("roleAssignedTenantId", roleAssignedTenantId);

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));
                // Like GetTenantsByUserRole(userId, roleId), but with no product admin shortcut;
                // the assigning tenant narrows the mapping.
                return tenantDetailsDAL.GetTenantsByUserRole(userId, roleId, roleAssignedTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while fetching tenants by user roles based on the given role assigned tenant id", exception);
            }
        }

        /// <summary>
        /// Gets the tenants by user roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        /// <returns>Returns the tenant details for the specified user ids and role ids</returns>
        public Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("roleIds", roleIds);
            Guard.NullOrEmpty("roleAssignedTenantId", roleAssignedTenantId);

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));
                // Unlike the two-argument overload, the product admin role is not special-cased
                // here.
                return tenantDetailsDAL.GetTenantsByUserRoles(userId, roleIds, roleAssignedTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while fetching tenants by user roles based on the given role assigned tenant id", exception);
            }
        }

        /// <summary>
        /// Gets the role wise tenants by user roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        /// <returns>Returns the tenant details for the user role as the key</returns>
        public Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("roleIds", roleIds);
            Guard.NullOrEmpty("roleAssignedTenantId", roleAssignedTenantId);

            try
            {
                ITenantDetailsDAL tenantDetailsDAL = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));
                // Role-wise grouping of the tenants, limited to assignments made by
                // roleAssignedTenantId.
                return tenantDetailsDAL.GetRoleWiseTenantsByUserRoles(userId, roleIds, roleAssignedTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while fetching role wise tenants by user roles based on the given role assigned tenant id", exception);
            }
        }

        /// <summary>
        /// Inserts the user role tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="stratifiedTenantId">The stratified tenant id.</param>
        /// <param name="roleAssigningTenantId">The role assigning teant id.</param>
        /// <returns>Returns the inserted tenant id by mapping the tenant
        /// to the user roles specified with the role assigning tenant id as the key</returns>
        public string InsertUserRoleTenantMapping(string userId, string roleId, string stratifiedTenantId, string roleAssigningTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("stratitifiedTenantId", stratifiedTenantId);
            Guard.NullOrEmpty("roleAssigningTenantId", roleAssigningTenantId);

            try
            {
                // Records that roleAssigningTenantId granted the user's role within
                // stratifiedTenantId; the data layer returns the identifier of the new mapping.
                return ((ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL)))
                    .InsertUserRoleTenantMapping(userId, roleId, stratifiedTenantId, roleAssigningTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while mapping the user roles to the tenant", exception);
            }
        }

        /// <summary>
        /// Updates the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="stratifiedTenantIds">The stratified tenant ids.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        public void UpdateUserRoleTenants(string userId, string roleId, string[] stratifiedTenantIds, string roleAssigningTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("stratifiedTenantIds", stratifiedTenantIds);
            Guard.NullOrEmpty("roleAssigningTenantId", roleAssigningTenantId);

            try
            {
                ((ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL)))
                    .UpdateUserRoleTenants(userId, roleId, stratifiedTenantIds, roleAssigningTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while mapping the user roles to the tenants", exception);
            }
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        public void DeleteUserRoleTenants(string userId, string roleId, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("roleAssignedTenantId", roleAssignedTenantId);

            try
            {
                ((ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL)))
                    .DeleteUserRoleTenants(userId, roleId, roleAssignedTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while un mapping the user roles to the tenant", exception);
            }
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        public void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);
            Guard.NullOrEmpty("roleAssignedTenantId", roleAssignedTenantId);

            try
            {
                ((ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL)))
                    .DeleteUserRoleTenants(userId, roleId, tenantIds, roleAssignedTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while un mapping the user roles to the tenants", exception);
            }
        }

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        public void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("roleIds", roleIds);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmptyEnumerable("roleAssignedTenantId", roleAssignedTenantId);

            try
            {
                ((ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL)))
                    .DeleteUserRoleTenants(userId, roleIds, tenantId, roleAssignedTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while un mapping the user roles to the tenants", exception);
            }
        }

        /// <summary>
        /// Gets the manageable tenants for user assigned by tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns>Returns the tenant details of the given tenant to which the specified users have access</returns>
        public Dictionary<string, TenantDetails> GetManageableTenantsForUserAssignedByTenant(string userId, string roleAssigningTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("roleAssigningTenantId", roleAssigningTenantId);

            try
            {
                // Returns the tenants the user can manage through roles assigned by
                // roleAssigningTenantId, as built by the data layer.
                return ((ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL)))
                    .GetManageableTenantsForUserAssignedByTenant(userId, roleAssigningTenantId);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception occurred while un mapping the user roles to the tenants", exception);
            }
        }

        /// <summary>
        /// Shared search used by three public methods, each of which performs its own privilege
        /// check first. The search is scoped to the caller's tenant, with searchValue and the
        /// status flag copied into the condition.
        /// </summary>
        private static List<Tenant> SearchTenantInfoDetails(string searchValue, bool isActive)
        {
            try
            {
                ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();
                DataSearchRequest sr = new DataSearchRequest(new TenantDetailsSearchCondition
                {
                    SearchValue = searchValue,
                    Status = isActive
                },
                UserIdentity.TenantID);

                Dictionary<string, Tenant> tenantData = tenantDAL.Search(sr);

                // Country names are written into the Tenant objects before the values are copied
                // out; both ToList calls see the same objects, so the returned list carries the
                // names.
                if (tenantData != null && tenantData.Count > 0)
                {
                    AssignCountryNames(tenantData.Values.ToList());
                    return tenantData.Values.ToList();
                }

                // No matches give null, not an empty list.
                return null;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// Cache-first fetch of a tenant. The cache key is tenantId alone, so operationalTenantId
        /// matters only on a miss, when it scopes the data-layer fetch.
        /// </summary>
        private static Tenant getTenantDetailsByTenantId(string tenantId, string operationalTenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                Tenant tenantDetail = TenantCacheService.GetTenantFromCache(tenantId);
                if (tenantDetail == null)
                {
                    ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();

                    DataFetchRequest fetchRequest =
                        new DataFetchRequest(tenantId, operationalTenantId);
                    // A null fetch result is still passed on: AssignCountryName returns at once
                    // for null, and the result is handed to the cache as it is.
                    tenantDetail = tenantDAL.Fetch(fetchRequest);
                    AssignCountryName(tenantDetail);
                    TenantCacheService.AddTenantToCache(tenantId, tenantDetail);
                }

                return tenantDetail;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting tenant details", exception);
            }
        }

        /// <summary>
        /// The single provisioning pipeline behind every ProvisionTenant overload. It checks
        /// access, validates and checks duplicates, then in one scope creates the tenant, license,
        /// settings, relation, admin user and role, template and module configuration, and
        /// optionally the activation record and mails. It returns the code assigned by the data
        /// layer.
        /// </summary>
        private static string CreateTenantDetails(Tenant tenant, TenantLicense tenantLicense, TenantSettingsTemplate tenantSettingsTemplate, string userConnectionString)
        {
            // The access check comes first, so a caller without the needed privileges never
            // reaches validation or the database.
            CheckAccess(tenantSettingsTemplate);

            // ValidateParameters sits outside the try, so its argument, URL, code and email
            // exceptions are never rewrapped.
            ValidateParameters(tenant, tenantLicense, userConnectionString);

            string tenantCode = string.Empty;
            bool sendActivationLink;

            try
            {
                // The duplicate checks run inside the try but before the scope, so their database
                // errors are wrapped as TenantException and nothing has been written yet.
                CheckDuplicates(tenant);

                // An activation link is sent only when the configuration enables it and the tenant
                // registered itself; tenants created by an administrator skip the activation flow.
                sendActivationLink = ConfigHelper.SendTenantActivationLink && tenant.TenantDetails.IsSelfRegistered;

                TransactionOptions transactionOptions = new TransactionOptions
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                };

                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    // No extra arguments are given, so the create pre-processor receives the whole
                    // tenant and the argument array [tenantLicense].
                    ExecutePreProcessor(tenant, tenantLicense, EntityOperation.Create);

                    // Creation runs under the caller's tenant unless the incoming tenant names a
                    // parent with a code, in which case that parent owns the new tenant.
                    string operationalTenantCode = UserIdentity.TenantID;
                    if (tenant.TenantDetails.ParentTenant != null && !string.IsNullOrEmpty(tenant.TenantDetails.ParentTenant.TenantCode))
                    {
                        operationalTenantCode = tenant.TenantDetails.ParentTenant.TenantCode;
                    }

                    // An empty ParentTenantId is filled with the operational tenant, so the stored
                    // parent matches the tenant the request runs under.
                    if (string.IsNullOrEmpty(tenant.TenantDetails.ParentTenantId))
                    {
                        tenant.TenantDetails.ParentTenantId = operationalTenantCode;
                    }

                    bool autoTenantApproval = false;
                    // The auto-approval switch is read from the operational (parent) tenant's
                    // settings. Convert.ToBoolean accepts "true" or "false" in any case; null
                    // gives false, and any other text throws a FormatException that is not
                    // wrapped.
                    TenantSetting tenantSettings = ServiceLocator.Resolve<ITenantSettingsService>().GetTenantSettings(operationalTenantCode);
                    if (tenantSettings != null && tenantSettings.Setting != null && tenantSettings.Setting.Attributes != null && tenantSettings.Setting.Attributes.ContainsKey("AutoApprovalTenantCreation"))
                    {
                        autoTenantApproval = Convert.ToBoolean(tenantSettings.Setting.Attributes["AutoApprovalTenantCreation"]);
                    }

                    // With auto-approval the tenant starts active and Approved, unless it already
                    // arrived as WaitingForApproval, which is kept. For example, an incoming empty
                    // status becomes Approved, while "WaitingForApproval" stays as it is. Without
                    // auto-approval the tenant is always inactive and waiting.
                    if (autoTenantApproval)
                    {
                        tenant.TenantDetails.Status = true;
                        //if "EmailVerificationRequired" flow enable, need to keep ApprovalStatus as WaitingForApproval
                        tenant.TenantDetails.ApprovalStatus = !string.IsNullOrEmpty(tenant.TenantDetails.ApprovalStatus) && tenant.TenantDetails.ApprovalStatus.Equals("WaitingForApproval")
                                                    ? "WaitingForApproval"
                                                    : "Approved";
                    }
                    else
                    {
                        tenant.TenantDetails.Status = false;
                        tenant.TenantDetails.ApprovalStatus = "WaitingForApproval";
                    }

                    // Check the user usage license limits.
                    ILicenseService licenceService = ServiceLocator.Resolve<ILicenseService>();
                    // Checks the user usage license of the operational tenant with a count of 1;
                    // the returned status is compared with the name of UsageStatus.Fail as a
                    // string.
                    string usageStatus = licenceService.ValidateUsageLicense(null, "User", 1, operationalTenantCode);
                    if (usageStatus == UsageStatus.Fail.ToString())
                    {
                        throw new LicenseLimitException("User usage limit exceed. Cannot create new tenants");
                    }

                    DataCreateRequest cr = new DataCreateRequest(tenant, operationalTenantCode);

                    ITenantDAL tenantDal;
                    tenantDal = DALImplementationFactory.Resolve<ITenantDAL>();

                    // The data layer assigns the new tenant code, which is written back into
                    // TenantDetails so every later step and the return value use it.
                    tenant.TenantDetails.TenantCode = tenantDal.Create(cr);
                    tenantCode = tenant.TenantDetails.TenantCode;

                    // The license is bound to the new tenant, and the code returned by the license
                    // service is stored on it before the event and post-processor use it.
                    tenantLicense.TenantId = tenant.TenantDetails.TenantCode;
                    tenantLicense.TenantLicenseCode = licenceService.InsertTenantLicense(tenantLicense);

                    // The connection string is saved as a tenant setting exactly as given,
                    // "~provider" suffix included, written straight through the settings data
                    // layer.
                    if (!string.IsNullOrEmpty(userConnectionString))
                    {
                        TenantSetting tenantSetting = new TenantSetting();
                        tenantSetting.TenantID = tenant.TenantDetails.TenantCode;
                        tenantSetting.Setting = new Settings();
                        tenantSetting.Setting.Attributes = new Dictionary<string, string>();
                        tenantSetting.Setting.Attributes.Add("UserConnectionString", userConnectionString);
                        Dictionary<string, string> dicSet = new Dictionary<string, string>();
                        dicSet.Add("UserConnectionString", userConnectionString);
                        tenantSetting.Setting.Attributes = dicSet;
                        DALImplementationFactory.Resolve<ITenantSettingsDAL>().UpdateTenantSettings(tenantSetting);
                    }

                    // Records the new tenant as related to the operational tenant, with the first
                    // argument as the parent side, using the fixed relation type id passed here.
                    ServiceLocator.Resolve<ITenantRelationService>().AddTenantRelation(operationalTenantCode, tenant.TenantDetails.TenantCode, "F5AD27A7-6BCE-468F-A9CF-070CCE582E2C");

                    // The caller's plain password is captured before it may be replaced, because
                    // the activation key and mail need the plain value.
                    string password = tenant.TenantAdminMembershipdetail.Password;

                    // A chained assignment: the new code goes to the membership TenantCode, the
                    // admin user's TenantId and the local tenantCode in one step.
                    tenant.TenantAdminUserdetail.TenantId = tenant.TenantAdminMembershipdetail.TenantCode = tenantCode = tenant.TenantDetails.TenantCode;

                    // When an activation link will be sent and no password was supplied, one is
                    // generated if the configuration allows it and an email address exists;
                    // otherwise the configured default password is used. The user is flagged as a
                    // first-time user either way.
                    if (sendActivationLink && string.IsNullOrEmpty(tenant.TenantAdminMembershipdetail.Password))
                    {
                        if (ConfigHelper.AutoGenerateUserPassword && !string.IsNullOrEmpty(tenant.TenantAdminMembershipdetail.EmailId))
                        {
                            tenant.TenantAdminMembershipdetail.Password = password = new PasswordGenerator().GeneratePassword();
                        }
                        else
                        {
                            tenant.TenantAdminMembershipdetail.Password = password = ConfigHelper.DefaultUserPassword;
                        }

                        tenant.TenantAdminMembershipdetail.IsFirstTimeUser = true;
                    }

                    // Create the admin user
                    IUserDetailsService userService = ServiceLocator.Resolve<IUserDetailsService>();
                    // The flag is set only for the duration of AddUser, so code reached during
                    // that call can tell it is creating a tenant admin.
                    GlobalContext.Add("TenantAdminUserCreation", true);
                    // The admin user is created in the new tenant; an exception from the user
                    // service propagates and rolls back the whole scope.
                    string userId = userService.AddUser(tenant.TenantAdminMembershipdetail, tenant.Address, tenant.TenantAdminUserdetail, tenant.TenantDetails.TenantCode);
                    GlobalContext.Remove("TenantAdminUserCreation");

                    // Need to assign role the tenant admin
                    if (!string.IsNullOrEmpty(userId))
                    {
                        tenant.TenantAdminUserdetail.UserId = userId;
                        // The new admin user receives the GR$Tenant_Admin role within the new
                        // tenant.
                        ServiceLocator.Resolve<IRoleService>().AddUserToRoles(userId, new string[] { "GR$Tenant_Admin" }, tenant.TenantDetails.TenantCode);
                    }

                    // Create tenant setting template
                    if (tenantSettingsTemplate != null)
                    {
                        ISettingsTemplateService settingsService = ServiceLocator.Resolve<ISettingsTemplateService>();
                        // The template is saved under the new tenant's code, replacing any
                        // TenantId the caller set.
                        tenantSettingsTemplate.TenantId = tenantCode;
                        settingsService.AddTenantSettingsTemplate(tenantSettingsTemplate);
                    }

                    ////Insert into tenant specific Module Configuration Setting
                    InsertModuleConfiguration(tenant.TenantDetails.TenantCode);

                    // The create post-processor runs after all records exist and before the
                    // activation and mail steps.
                    ExecutePostProcessor(tenant, tenantLicense, EntityOperation.Create);
                    if (sendActivationLink)
                    {

                        IPasswordEncrptionService passwordEncryption = ServiceLocator.Resolve<IPasswordEncrptionService>();
                        // A blank captured password (for example, whitespace only) is replaced by
                        // decrypting the membership password, with the tenant code as the first
                        // argument to the decryption service.
                        if (string.IsNullOrWhiteSpace(password))
                        {
                            password = passwordEncryption.DecryptPassword(tenant.TenantAdminMembershipdetail.TenantCode, tenant.TenantAdminMembershipdetail.Password);
                        }

                        // A random salt makes each key unique. For example, tenant code "T1", salt
                        // S, user "admin" and password P produce "T1~S~admin~P", which is
                        // encrypted under the product admin tenant id and then URL-encoded;
                        // ActivateTenant reads the first token back as the tenant id.
                        string salt = new PasswordGenerator().GeneratePassword();
                        string input = String.Format(CultureInfo.InvariantCulture, "{0}~{1}~{2}~{3}", tenant.TenantDetails.TenantCode, salt, tenant.TenantAdminMembershipdetail.UserName, password);
                        string activationKey = HttpUtility.UrlEncode(passwordEncryption.EncryptPassword(ProductAdminConstants.ProductAdminTenantId, input));

                        // The activation record stores the encoded key and expires the configured
                        // number of days after the current local time.
                        TenantActivationDetails activationDetails = new TenantActivationDetails
                        {
                            TenantId = tenant.TenantDetails.TenantCode,
                            ActivationKey = activationKey,
                            ExpirationDate = DateTime.Now.AddDays(ConfigHelper.TenantActivationExpirationDays),
                            CreatedBy = UserIdentity.UserId,
                            Status = true
                        };

                        tenantDal.AddActivationDetails(activationDetails);

                        // The URL points at the tenant's own address when one is set, otherwise at
                        // the configured or current request host.
                        string activationUrl = GetActivationUrl(activationKey, tenant.TenantDetails.URL);

                        // For self-registered tenants the mail depends on the template. An
                        // IdProviders attribute equal to the configured provider gets a mail with
                        // the password; one naming another provider gets a mail without it; with
                        // no template or no such attribute no activation mail is sent.
                        if (tenant.TenantDetails.IsSelfRegistered)
                        {
                            if (tenantSettingsTemplate != null && tenantSettingsTemplate.Attributes != null && tenantSettingsTemplate.Attributes.Count > 0
                                && tenantSettingsTemplate.Attributes.Any(attr => attr.AttributeId.Equals("IdProviders")
                                && attr.AttributeValue.Equals(ConfigHelper.CelloOpenIdProvider)))
                            {
                                SendEmailHelper.SendActivationMail(tenant, password, activationUrl);
                            }
                            else
                            {
                                if (tenantSettingsTemplate != null && tenantSettingsTemplate.Attributes != null && tenantSettingsTemplate.Attributes.Count > 0
                                    && tenantSettingsTemplate.Attributes.Any(attr => attr.AttributeId.Equals("IdProviders")
                                    && !attr.AttributeValue.Equals(ConfigHelper.CelloOpenIdProvider)))
                                {
                                    SendEmailHelper.SendActivationMail(tenant, null, activationUrl);
                                }
                            }
                        }
                        else
                        {
                            // Tenants created by an administrator with the activation flow enabled
                            // always receive the password in the activation mail.
                            SendEmailHelper.SendActivationMail(tenant, password, activationUrl);
                        }
                    }

                    // The welcome mail goes out only when the status is exactly "Approved", that
                    // is, after auto-approval without a pending verification.
                    if (tenant.TenantDetails.ApprovalStatus == "Approved")
                    {
                        SendEmailHelper.SendWelcomeRejectedMail(tenant, tenantLicense, false);
                    }

                    // The creation event carries the serialized tenant and license, attributed to
                    // the caller's tenant and user.
                    ServiceLocator.Resolve<IEventRegister>().RegisterEvent(
                        new Event
                        {
                            EventId = "3f012358-e519-e211-89c2-000000000000",
                            TenantId = UserIdentity.TenantID,
                            UserId = UserIdentity.UserId,
                            SubjectType = "Tenant",
                            SubjectId = tenant.TenantDetails.TenantCode,
                            SubjectXmlValue = tenant.SerializeToXml(),
                            ContextId = tenantLicense.TenantLicenseCode,
                            ContextType = "TenantLicense",
                            ContextXmlValue = tenantLicense.SerializeToXml()
                        });

                    // Update the Tenant Details cache
                    TenantCacheService.AddTenantToCache(tenant.TenantDetails.TenantCode, tenant);
                    TenantCacheService.AddTenantDetailsToCache(tenant.TenantDetails.URL, tenant.TenantDetails);
                    TenantCacheService.AddTenantIdToCache(tenant.TenantDetails.TenantCodeString, tenant.TenantDetails.TenantCode);
                    TenantCacheService.AddTenantDetailsForTenantCodeToCache(tenant.TenantDetails.TenantCodeString, tenant.TenantDetails);

                    // The relation cache is cleared so the new parent and child relation becomes
                    // visible on the next read.
                    TenantRelationCacheService.ClearAllRelationCache();

                    scope.Complete();
                }

                // Reassigns the same code read at creation, so the returned value always matches
                // TenantDetails.
                tenantCode = tenant.TenantDetails.TenantCode;
            }
            catch (LicenseException licenseException)
            {
                throw new TenantException("Exception while inserting license for tenant.", licenseException);
            }
            catch (UserDetailException userException)
            {
                throw new TenantException("Exception while inserting admin user details for tenant.", userException);
            }
            catch (RoleException roleException)
            {
                throw new TenantException("Exception while inserting admin user roles for tenant.", roleException);
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while inserting tenant details.", exception);
            }

            return tenantCode;
        }

        /// <summary>
        /// Builds the activation link from the configured activation URL's path plus the
        /// URL-encoded key; only the host part varies by case.
        /// </summary>
        private static string GetActivationUrl(string activationKey, string tenantUrl)
        {
            // The configured URL is parsed on every call, so an invalid or missing setting fails
            // here for each provisioning that sends an activation link.
            Uri configUrl = new Uri(ConfigHelper.TenantActivationUrl);
            string localPath = configUrl.LocalPath;

            // With a tenant URL, the link is the tenant URL, a slash if it lacks one, the
            // configured path and the key. A tenant URL already ending in "/" gets no second
            // slash, while the configured path keeps its own leading slash.
            if (!string.IsNullOrEmpty(tenantUrl))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}?activationKey={3}", tenantUrl,
                                     tenantUrl.EndsWith("/") ? string.Empty : "/", localPath,
                                     activationKey);
            }

            // Without a tenant URL, the scheme, host and port default to the configured URL.
            string scheme = configUrl.Scheme;
            string host = configUrl.Host;
            int port = configUrl.Port;

            // When running inside ASP.NET with a live request, the current request's scheme, host
            // and port replace the configured ones, so the link points back at the host that
            // handled the provisioning.
            if (HostingEnvironment.IsHosted && HttpContext.Current != null)
            {
                scheme = HttpContext.Current.Request.Url.Scheme;
                host = HttpContext.Current.Request.Url.Host;
                port = HttpContext.Current.Request.Url.Port;
            }

            // The port is always written out, even a default one such as 80 or 443.
            return string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}{3}?activationKey={4}", scheme, host, port, localPath, activationKey);
        }

        /// <summary>
        /// Runs the post-processing step for create or update; the provider name comes from the
        /// shared constant and extra arguments are placed before the license.
        /// </summary>
        private static void ExecutePostProcessor(Tenant tenant, TenantLicense tenantLicense, EntityOperation action, params object[] inputArgs)
        {
            // PostProcessProvider.Execute is called for the tenant code first, whether or not a
            // post-processor is registered.
            PostProcessProvider.Execute(tenant.TenantDetails.TenantCode);
            IPostProcessorProvider iProcessor = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);

            if (iProcessor == null)
            {
                return;
            }

            object[] inputData = null;
            // An empty params call gives an empty array, not null, so the else branch builds
            // [tenantLicense]. UpdateApprovalStatus passes the status, giving [approvalStatus,
            // tenantLicense].
            if (inputArgs != null && inputArgs.Length != 0)
            {
                inputData = new List<object>(inputArgs) { tenantLicense }.ToArray();
            }
            else
            {
                inputData = new object[] { tenantLicense };
            }

            bool result = true;

            // The post-processor receives the tenant code and TenantDetails, not the whole tenant;
            // View, or any other operation, leaves result true and never throws.
            switch (action)
            {
                case EntityOperation.Create:
                    result = iProcessor.PostProcessorInsert(tenant.TenantDetails.TenantCode, tenant.TenantDetails, inputData);
                    break;
                case EntityOperation.Update:
                    result = iProcessor.PostProcessorUpdate(tenant.TenantDetails.TenantCode, tenant.TenantDetails, inputData);
                    break;
                case EntityOperation.View:
                    break;
            }

            if (!result)
            {
                throw new TenantException("Post Processor inserted is not successful.");
            }
        }

        /// <summary>
        /// Checks the privileges needed to create a tenant; each check throws
        /// UnauthorizedAccessException at the first missing privilege.
        /// </summary>
        private static void CheckAccess(TenantSettingsTemplate tenantSettingsTemplate)
        {
            // Access Control
            IAccessControlService accessControl =
                (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // AddTenant is always required.
            if (!accessControl.CheckPrivilege(PrivilegeConstants.AddTenant))
            {
                throw new UnauthorizedAccessException("Permission to create tenant is denied.");
            }

            // Supplying a template also requires the AddTenantTemplate privilege.
            if (tenantSettingsTemplate != null && !accessControl.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.AddTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access add tenant settings template is denied.");
            }

            if (tenantSettingsTemplate != null && tenantSettingsTemplate.SettingsTemplate != null)
            {
                // A template of the System type requires both the AddTenantSettings and the
                // UpdateTenantSettings privilege; lacking either one denies the call.
                if (tenantSettingsTemplate.SettingsTemplate.TemplateType.Equals(SettingTemplateType.System))
                {
                    if (!accessControl.CheckPrivilege(PrivilegeConstants.AddTenantSettings) ||
                        !accessControl.CheckPrivilege(PrivilegeConstants.UpdateTenantSettings))
                    {
                        throw new UnauthorizedAccessException("Permission to add tenant settings is denied.");
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ExecutePostProcessor for the pre-processing step, with the same argument
        /// layout, but there is no PostProcessProvider-style call and it returns at once when no
        /// provider is registered.
        /// </summary>
        private static void ExecutePreProcessor(Tenant tenant, TenantLicense tenantLicense, EntityOperation action, params object[] inputArgs)
        {
            // Ensure pre processor
            IPreProcessorProvider iProcessor = ProcessorProviderFactory.GetPreProcessorProvider(_preProcessorName);

            if (iProcessor == null)
            {
                return;
            }

            object[] inputData = null;
            // As in ExecutePostProcessor, extra arguments come first and the license last, for
            // example [approvalStatus, tenantLicense].
            if (inputArgs != null && inputArgs.Length != 0)
            {
                inputData = new List<object>(inputArgs) { tenantLicense }.ToArray();
            }
            else
            {
                inputData = new object[] { tenantLicense };
            }

            bool result = true;

            // A create pre-processor receives the whole tenant with no code; an update receives
            // the code plus the whole tenant. Other operations leave result true.
            switch (action)
            {
                case EntityOperation.Create:
                    result = iProcessor.PreProcessorInsert(tenant, inputData);
                    break;
                case EntityOperation.Update:
                    result = iProcessor.PreProcessorUpdate(tenant.TenantDetails.TenantCode, tenant, inputData);
                    break;
                case EntityOperation.View:
                    break;
            }

            if (!result)
            {
                throw new TenantException("Pre Processor inserted is not successful.");
            }
        }

        /// <summary>
        /// Rejects a new tenant whose code string, name, website or URL is already taken; an empty
        /// website or URL is not checked.
        /// </summary>
        private static void CheckDuplicates(Tenant tenant)
        {
            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

            // The code string is checked without any tenant code, so any existing tenant with the
            // same code string blocks creation.
            if (tenantDetailsDAL.CheckDuplicateTenantCode(tenant.TenantDetails.TenantCodeString))
            {
                throw new DuplicateTenantCodeException("Tenant Code String is already exists.");
            }

            // The name, website and URL checks receive tenant.TenantDetails.TenantCode, which on
            // creation holds whatever the caller set, possibly nothing, because the data layer
            // assigns the code later.
            if (tenantDetailsDAL.CheckDuplicateTenantName(tenant.TenantDetails.TenantName, tenant.TenantDetails.TenantCode))
            {
                throw new DuplicateTenantNameException("Tenant Name is already exists.");
            }

            if (!string.IsNullOrEmpty(tenant.TenantDetails.Website) && tenantDetailsDAL.CheckDuplicateWebsite(tenant.TenantDetails.Website, tenant.TenantDetails.TenantCode))
            {
                throw new DuplicateWebsiteException("Tenant Website is already exists.");
            }

            if (!string.IsNullOrEmpty(tenant.TenantDetails.URL) && tenantDetailsDAL.CheckDuplicateURL(tenant.TenantDetails.URL, tenant.TenantDetails.TenantCode))
            {
                throw new DuplicateURLException("Tenant URL is already exists.");
            }
        }

        private static void InsertModuleConfiguration(string tenantId)
        {
            IModuleConfigurationSettingService moduleConfigurationSettingService = ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService)));
            // A null module list writes nothing; otherwise every module code is mapped to
            // "OwnSetting" and saved in one call for the new tenant.
            Dictionary<string, ModuleConfiguration> moduleConfigurationList = moduleConfigurationSettingService.GetAllModuleConfiguration();
            if (moduleConfigurationList != null)
            {
                Dictionary<string, string> configurationSettingValues = new Dictionary<string, string>();
                foreach (string moduleConfigurationCode in moduleConfigurationList.Keys)
                {
                    if (!configurationSettingValues.ContainsKey(moduleConfigurationCode))
                    {
                        configurationSettingValues.Add(moduleConfigurationCode, "OwnSetting");
                    }
                }

                moduleConfigurationSettingService.UpdateModuleConfigurationSetting(tenantId, configurationSettingValues);
            }
        }

        /// <summary>
        /// Checks the required fields and formats before any database access; each failure throws a
        /// specific exception that CreateTenantDetails does not wrap.
        /// </summary>
        private static void ValidateParameters(Tenant tenant, TenantLicense tenantLicense, string userConnectionString)
        {
            // A null tenant is reported as an ArgumentException rather than through Guard, so the
            // Guard calls below can safely read tenant members.
            if (tenant == null)
            {
                throw new ArgumentException("TenantDetails is null or Empty", "tenant");
            }

            Guard.Null("tenant.TenantDetails", tenant.TenantDetails);
            Guard.Null("tenantLicense", tenantLicense);
            // The code string and name must be non-empty; the code string is also checked as an
            // identifier below.
            Guard.NullOrEmpty("tenant.TenantDetails.TenantCodeString", tenant.TenantDetails.TenantCodeString);
            Guard.NullOrEmpty("tenant.TenantDetails.TenantName", tenant.TenantDetails.TenantName);

            if (!string.IsNullOrEmpty(userConnectionString))
            {
                ITenantSettingsService tenantSettingService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
                // The user string must split on '~' into exactly two parts: the connection string
                // and the provider name. For example, "conn~prov" passes the count check, while
                // "conn" or "a~b~c" throws "Invalid Connection String".
                string[] splittedConString = userConnectionString.Split(new char[] { '~' });
                // The provider is read from the NorbeVexConnectionString entry in the application
                // configuration, and the second part must equal it exactly, ordinal and
                // case-sensitive.
                string providerConStr = ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ProviderName;
                if (splittedConString.Length == 2)
                {
                    if (!splittedConString[1].Equals(providerConStr))
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid Provider In Connection String - Should be {0}", providerConStr));
                    }

                    // The actual connection check is delegated to the tenant settings service with
                    // the split connection string and provider.
                    tenantSettingService.ValidateConnectionString(splittedConString[0], splittedConString[1]);
                }
                else
                {
                    throw new ArgumentException("Invalid Connection String", "userConnectionString");
                }
            }

            // The code string must pass Util.ValidateIdentifier even though uniqueness is checked
            // separately in CheckDuplicates.
            if (!Util.ValidateIdentifier(tenant.TenantDetails.TenantCodeString))
            {
                throw new InvalidTenantCodeException("Invalid Tenant Code String.");
            }

            if (!string.IsNullOrEmpty(tenant.TenantDetails.URL) && !Util.ValidateURL(tenant.TenantDetails.URL))
            {
                throw new InvalidURLException("Invalid URL.");
            }

            if (!string.IsNullOrEmpty(tenant.TenantDetails.Website) && !Util.ValidateURL(tenant.TenantDetails.Website))
            {
                throw new InvalidWebsiteException("Invalid Website.");
            }

            // Contact details are optional, but when present they must carry an email that matches
            // the pattern.
            if (tenant.ContactDetail != null)
            {
                Guard.NullOrEmpty("tenant.ContactDetail.Email", tenant.ContactDetail.Email);
                if (!Util.ValidateEmailId(tenant.ContactDetail.Email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$"))
                {
                    throw new InvalidEmailException("Contact email is invalid.");
                }
            }
        }

        /// <summary>
        /// Fills Address.CountryName on each tenant from a single country list fetched once for the
        /// whole batch.
        /// </summary>
        private static void AssignCountryNames(List<Tenant> teanntList)
        {
            if (teanntList == null || teanntList.Count == 0)
            {
                return;
            }

            // One country service call serves the whole list; an empty or null country list leaves
            // every tenant unchanged.
            List<Country> countries = ServiceLocator.Resolve<ICountryService>().GetAllCountry();
            if (countries != null && countries.Count > 0)
            {
                // ToDictionary throws an ArgumentException if two countries share a CountryId.
                Dictionary<string, string> countryNames = countries.ToDictionary(x => x.CountryId, y => y.Name);
                foreach (Tenant teanntInfo in teanntList)
                {
                    // Tenants with no address, an empty CountryId or an id absent from the list
                    // keep their existing CountryName.
                    if (teanntInfo.Address != null && !string.IsNullOrEmpty(teanntInfo.Address.CountryId) && countryNames.ContainsKey(teanntInfo.Address.CountryId))
                    {
                        teanntInfo.Address.CountryName = countryNames[teanntInfo.Address.CountryId];
                    }
                }
            }
        }

        /// <summary>
        /// The single-tenant form, which asks the country service for one name instead of loading
        /// the whole list.
        /// </summary>
        private static void AssignCountryName(Tenant tenant)
        {
            // A null tenant, a missing address or an empty CountryId leaves the tenant unchanged
            // without calling the country service.
            if (tenant == null || tenant.Address == null || string.IsNullOrEmpty(tenant.Address.CountryId))
            {
                return;
            }

            ICountryService countryService = ServiceLocator.Resolve<ICountryService>();
            tenant.Address.CountryName = countryService.GetCountryName(tenant.Address.CountryId);
        }

        /// <summary>
        /// Gets the tenant details by tenant code string
        /// </summary>
        /// <param name="tenantCodeString">Tenant code string</param>
        /// <returns>TenantDetails</returns>
        /// <exception cref="TenantException"></exception>
        public TenantDetails GetTenantDetailsByTenantCodeString(string tenantCodeString)
        {
            Guard.NullOrEmpty("tenantCodeString", tenantCodeString);

            try
            {
                // A cache-aside lookup keyed by code string; on a miss, the data-layer result is
                // cached as it is, even when it is null.
                TenantDetails tenantDetails = TenantCacheService.GetTenantDetailsByTenantCodeString(tenantCodeString);
                if (tenantDetails == null)
                {
                    ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                    tenantDetails = tenantDetailsDAL.GetTenantDetailsByTenantCodeString(tenantCodeString);
                    TenantCacheService.AddTenantDetailsForTenantCodeToCache(tenantCodeString, tenantDetails);
                }

                return tenantDetails;
            }
            catch (DbException exception)
            {
                throw new TenantException("Exception while getting the tenant details.", exception);
            }
        }

        /// <summary>
        /// Activates the Provisioned Tenant.
        /// </summary>
        /// <param name="activationKey">The Activation Key.</param>
        /// <returns>
        /// <c>true</c> if activated; otherwise <c>false</c>.
        /// </returns>
        public bool ActivateTenant(string activationKey)
        {
            // The key arrives as the caller passes it; the comparison below is against the
            // URL-decoded stored key.
            Guard.NullOrEmpty("activationKey", activationKey);

            try
            {
                // Decrypts the key under the product admin tenant id, reversing the encryption
                // done during provisioning; an empty result is treated as an invalid key.
                string input = ((IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService))).DecryptPassword(ProductAdminConstants.ProductAdminTenantId, activationKey);
                if (string.IsNullOrEmpty(input))
                {
                    throw new InvalidActivationKeyException("Invalid Activation Key.");
                }

                string[] inputTokens = input.Split(new char[] { '~' });
                // At least two non-empty tokens are required. For example, "T1~S~admin~P" yields
                // tenant id "T1"; the user name and password tokens are not read here.
                if (inputTokens == null || inputTokens.Length < 2 || string.IsNullOrEmpty(inputTokens[0]) || string.IsNullOrEmpty(inputTokens[1]))
                {
                    throw new InvalidActivationKeyException("Invalid Activation Key.");
                }
                string tenantId = inputTokens[0];

                ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();
                // The stored activation record for that tenant must exist, and its URL-decoded key
                // must equal the supplied key, ignoring letter case.
                TenantActivationDetails activationDetails = tenantDAL.GetActivationDetails(tenantId);
                if (activationDetails == null || !activationKey.Equals(HttpUtility.UrlDecode(activationDetails.ActivationKey), StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidActivationKeyException("Invalid Activation Key.");
                }

                // Only dates are compared, so a key stays valid through its whole expiration day.
                // For example, a key expiring on day D at 10:00 still works on D at 23:00, and
                // fails from D+1.
                if (activationDetails.ExpirationDate.Date < DateTime.Now.Date)
                {
                    throw new TenantActivationKeyExpiredException("Activation key is expired.");
                }

                // Get tenant and license details
                Tenant tenant = GetTenantDetailsByTenantId(tenantId);
                ILicenseService licenseService = ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService)));
                TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId);
                if (tenant == null || tenantLicense == null)
                {
                    throw new TenantActivationException("Invalid Account!");
                }

                // Activation is a one-time move from a pending state: an already Approved or
                // Rejected tenant stops here with a message for the user.
                if (tenant.TenantDetails.ApprovalStatus == "Approved")
                {
                    throw new TenantActivationException("Account already activated! Please login with the credentials sent by email.");
                }

                if (tenant.TenantDetails.ApprovalStatus == "Rejected")
                {
                    throw new TenantActivationException("Your account is rejected by the admin! Please contact the admin for more details.");
                }

                // Update license
                ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
                {
                    // Approval, cache eviction, license dates, post-processing, the event and the
                    // welcome mail run in one scope.
                    tenantDetailsDAL.UpdateApprovalStatus(tenantId, "Approved");
                    TenantCacheService.RemoveTenantFromCache(tenantId);
                    TenantRelationCacheService.ClearAllRelationCache();

                    // Expired date
                    PackageDetails packageDetails = licenseService.GetPackageDetailsByPackageId(tenantLicense.PackageId);
                    tenantLicense.ValidityStart = DateTime.Now;
                    if (packageDetails.ExpiryDays > 0)
                    {
                        tenantLicense.TrialEndDate = tenantLicense.ValidityStart.AddDays(packageDetails.ExpiryDays);
                    }

                    // Evaluation packages end when the trial ends: ValidityEnd takes the
                    // TrialEndDate set above, or the earlier one when the package has no expiry
                    // days.
                    if (packageDetails.IsEvaluation)
                    {
                        tenantLicense.ValidityEnd = tenantLicense.TrialEndDate;
                    }

                    // The updated license dates are saved inside the same scope as the approval.
                    licenseService.UpdateTenantLicense(tenantLicense);

                    // Execute the post processor
                    IPostProcessorProvider postProcessorProvider = ProcessorProviderFactory.GetPostProcessorProvider(_postProcessorName);
                    // A false result from the activate post-processor throws inside the scope, so
                    // the approval and license changes are rolled back.
                    if (postProcessorProvider != null)
                    {
                        object[] inputArgs = new object[] { tenant, tenantLicense };
                        if (!postProcessorProvider.PostProcessorActivate(tenant.TenantDetails.TenantCode, tenant.TenantDetails, inputArgs))
                        {
                            throw new TenantException("Post Processor activate is not successful.");
                        }
                    }

                    // The event is attributed to the parent tenant and the product admin user at
                    // critical priority, since activation runs without a signed-in caller
                    // identity.
                    ServiceLocator.Resolve<IEventRegister>().RegisterEvent(
                        new Event
                        {
                            EventId = "fb9980ec-36a6-e111-98c8-000000000000",
                            SubjectType = "Tenant",
                            SubjectId = tenant.TenantDetails.TenantCode,
                            SubjectXmlValue = tenant.SerializeToXml(),
                            ContextId = tenantLicense.TenantLicenseCode,
                            ContextType = "TenantLicense",
                            ContextXmlValue = tenantLicense.SerializeToXml(),
                            TenantId = tenant.TenantDetails.ParentTenantId,
                            UserId = ProductAdminConstants.ProductAdminUserId,
                            Priority = EventPriority.Critical,
                            Status = true
                        });

                    // Approved
                    SendEmailHelper.SendWelcomeRejectedMail(tenant, tenantLicense, false);

                    // Complete is reached only after the event and mail steps succeed; the method
                    // then returns true, and each failure throws, so false is never returned.
                    scope.Complete();

                }
                return true;
            }
            catch (DbException exception)
            {
                // Database errors here become TenantActivationException rather than
                // TenantException, matching GetTenantActivationDetails.
                throw new TenantActivationException("Exception while getting activation details.", exception);
            }
        }

        /// <summary>
        /// Gets the tenant activation details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>TenantActivationDetails</returns>
        /// <exception cref="TenantActivationException"></exception>
        public TenantActivationDetails GetTenantActivationDetails(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                ITenantDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDAL>();
                // Returns the stored activation record for the tenant as the data layer returns
                // it, possibly null, with no access check.
                return tenantDAL.GetActivationDetails(tenantId);
            }
            catch (DbException exception)
            {
                throw new TenantActivationException("Error while fetching activation details", exception);
            }
        }

        #endregion ITenantService Members
    }
}
