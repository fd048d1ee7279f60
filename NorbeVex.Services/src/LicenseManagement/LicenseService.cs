/*
 * Manages tenant licenses with their validity and trial periods, license packages and their
 * service, module, feature and usage contents, role, user and tenant service mappings, and usage
 * checks. A tenant license is read first from LicenseCacheService. On a miss or expiry it is read
 * from ILicenseDAL and enriched by FillTenantLicensePackageDetails, which copies the package
 * contents and the features' privileges onto the license before it is cached. License and package
 * writes first check a privilege, and tenant-license writes also run CheckAccess, which limits
 * them to the caller's own tenant or a child tenant. Writes that touch several rows share
 * ReadCommitted TransactionScopes, and nested helpers join the caller's scope. Updating,
 * activating or deactivating a tenant license registers an event and sends notification mail on a
 * background task, and most methods rewrap a DbException as LicenseException or
 * ServiceMappingException.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Transactions;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.DAL.LicenseManagement;
using NorbeVex.ServiceContracts.Configuration;
using System.ServiceModel.Activation;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using System.Threading.Tasks;
using System.Globalization;
using NorbeVex.Notification.Model;
using IsolationLevel = System.Transactions.IsolationLevel;
#endregion

namespace NorbeVex.Services.LicenseManagement
{
    using Configuration = NorbeVex.Configuration;

    /// <summary>
    /// WCF service class that is allowed, but not required, to run in ASP.NET compatibility mode.
    /// It keeps no instance state: the two constants below are its only fields, and every cache,
    /// data and service access goes through static helpers or a service locator.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class LicenseService : ILicenseService
    {
        /// <summary>
        /// Provider name passed to ProcessorProviderFactory before a package insert, update, delete
        /// or permanent delete. When the factory returns null the pre-processing hook is skipped. A
        /// false result from the hook throws inside the transaction, which rolls the operation
        /// back.
        /// </summary>
        private const string PreProcessorName = "PackagePreProcessor";
        /// <summary>
        /// Provider name for the matching post-processing hook, which runs after the DAL write but
        /// before the scope completes. A false result therefore rolls back the package write as
        /// well.
        /// </summary>
        private const string PostProcessorName = "PackagePostProcessor";

        /// <summary>
        /// Validates the module license for the given module code and tenant id
        /// </summary>
        /// <remarks>Returns true if the tenant contains the module; otherwise returns false.
        /// </remarks>
        public bool ValidateModuleLicense(string moduleNameAccessed, string tenantId)
        {
            Guard.NullOrEmpty("moduleNameAccessed", moduleNameAccessed);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Goes through GetTenantLicense, so a missing or expired license yields false. The
                // module list checked below is the one that FillTenantLicensePackageDetails copied
                // from the license's package.
                TenantLicense tenantLicense = GetTenantLicense(tenantId);
                // Matching is by ModuleCode with ordinal, case-sensitive equality over the
                // dictionary values. A license without a module dictionary yields false.
                if (tenantLicense != null && tenantLicense.LicenseModuleDetails != null)
                    return tenantLicense.LicenseModuleDetails.Values.Any(x => x.ModuleCode == moduleNameAccessed);
                else
                    return false;
            }
            catch (DbException dbex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture,
                        "Exception while validating module license for tenant- ModuleName: {0},TenantId :{1}", moduleNameAccessed, tenantId), dbex);
            }
        }

        /// <summary>
        /// Gets the TenantLicense for the given tenantId
        /// </summary>
        /// <remarks>Returns the license details (if any) otherwise returns null.
        /// </remarks>
        public TenantLicense GetTenantLicense(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // The cache is consulted first, and a hit is returned unchanged unless its
                // ValidityEnd has already passed.
                TenantLicense tenantLicense = LicenseCacheService.GetTenantLicenseFromCache(tenantId);
                // A miss, or a cached license whose ValidityEnd is earlier than the local time,
                // triggers a reload. The entry is evicted, the DAL is asked again, and the
                // reloaded license is filled and cached.
                if (tenantLicense == null ||
                    (tenantLicense.ValidityEnd.HasValue && tenantLicense.ValidityEnd.Value < DateTime.Now))
                {
                    LicenseCacheService.RemoveTenantLicenseFromCache(tenantId);
                    // A DAL null means the tenant has no active license. Nothing is cached for it,
                    // so every later call reaches the database again.
                    tenantLicense = DALImplementationFactory.Resolve<ILicenseDAL>().GetTenantLicense(tenantId);
                    if (tenantLicense == null)
                        return null;
                    // Package contents are filled before caching, so cached copies already carry
                    // services, modules, features, usages and privileges.
                    this.FillTenantLicensePackageDetails(tenantLicense);
                    LicenseCacheService.AddTenantLicenseToCache(tenantId, tenantLicense);
                }
                // The reloaded license is checked again. If the database still returns it with a
                // past ValidityEnd, it has been cached but null is returned. For example, a
                // license that ended an hour ago is evicted, reloaded, re-cached and reported as
                // null on every call.
                if (tenantLicense != null)
                {
                    if (tenantLicense.ValidityEnd != null)
                    {
                        if (tenantLicense.ValidityEnd < DateTime.Now)
                            return null;
                    }
                }

                return tenantLicense;
            }
            catch (DbException dbex)
            {
                // Only a DbException is rewrapped. Exceptions from the cache or from the package
                // lookup, such as FormatException for a non-GUID package id, propagate unchanged.
                throw new LicenseException("Exception while getting Tenant License Details", dbex);
            }
        }

        /// <summary>
        /// Get a inactive/deactivated Tenant license
        /// </summary>
        public TenantLicense GetInActiveTenantLicense(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                // Reads straight from the DAL without the cache, because this class only ever
                // caches what GetTenantLicense returns.
                TenantLicense tenantLicense = DALImplementationFactory.Resolve<ILicenseDAL>().GetInActiveTenantLicense(tenantId);
                if (tenantLicense == null)
                    return null;

                // Filled like an active license, because ActivateTenantLicense,
                // UpdateTenantLicense and GetAssignableLicensePackages read its package id and
                // usage details.
                this.FillTenantLicensePackageDetails(tenantLicense);                
                return tenantLicense;
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting Tenant License Details", dbex);
            }
        }

        /// <summary>
        /// Get a tenant license history
        /// </summary>
        public List<TenantLicense> GetTenantLicenseHistory(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                // Returns whatever the DAL gives, including null or an empty list. Only non-empty
                // results are enriched.
                List<TenantLicense> licenseHistory = DALImplementationFactory.Resolve<ILicenseDAL>().GetTenantLicenseHistory(tenantId);
                if (licenseHistory != null && licenseHistory.Count > 0)
                {
                    foreach (TenantLicense tenantLicense in licenseHistory)
                    {
                        // Each entry is filled separately. Entries that share a package reuse the
                        // cached package after the first lookup.
                        this.FillTenantLicensePackageDetails(tenantLicense);
                    }
                }

                return licenseHistory;
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting Tenant License Details", dbex);
            }
        }

        /// <summary>
        /// Validates the license for the given tenant
        /// </summary>
        /// <remarks>Returns true if the tenant license is valid; otherwise return false.
        /// </remarks>
        public bool ValidateTenantLicense(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {  
               // The whole check is delegated to the DAL and the cache is bypassed, unlike
               // ValidateModuleLicense.
               return DALImplementationFactory.Resolve<ILicenseDAL>().ValidateTenantLicense(tenantId);
            }
            catch (DbException dbex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture,"Exception while validating license for tenant in accessing date -TenantId:{0}", tenantId), dbex);
            }
        }

        /// <summary>
        /// Inserts the tenant license
        /// </summary>
        /// <remarks>
        /// The service inserts the tenant license. The tenantLicense.TenantLicenseCode in
        /// the argument if are filled will be ignored.
        ///
        /// Returns the generated License Code.
        /// </remarks>
        public string InsertTenantLicense(TenantLicense tenantLicense)
        {
            Guard.Null("tenantLicense", tenantLicense);
            Guard.NullOrEmpty("tenantLicense.TenantId", tenantLicense.TenantId, true);
            Guard.NullOrEmpty("tenantLicense.PackageId", tenantLicense.PackageId, true);
            // The validity start may go back as far as midnight of the day that was current five
            // minutes ago. At 00:03, five minutes earlier is 23:58 of the previous day, so a start
            // from the previous midnight onward is accepted. At 10:00 the earliest accepted start
            // is midnight of the same day.
            if (tenantLicense.ValidityStart < DateTime.Now.AddMinutes(-5).Date)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Validity start date must be greater than or equal to {0}", DateTime.Now.AddMinutes(-5).Date));

            // A null ValidityEnd means an open-ended license. When an end is set it must be
            // strictly after the start, so an end equal to the start is rejected.
            if (tenantLicense.ValidityEnd != null)
            {
                if (tenantLicense.ValidityEnd.Value <= tenantLicense.ValidityStart)
                    throw new ArgumentException("Validity end date must be greater than start date");
            }
            // A trial end equal to the start is rejected as well.
            if (tenantLicense.TrialEndDate != null)
            {
                if (tenantLicense.TrialEndDate.Value <= tenantLicense.ValidityStart)
                    throw new ArgumentException("Trial end date must be greater than start date");
            }
            // When both dates are set, the trial may end exactly at the validity end but not after
            // it.
            if (tenantLicense.TrialEndDate != null && tenantLicense.ValidityEnd != null)
            {
                if (tenantLicense.TrialEndDate.Value > tenantLicense.ValidityEnd)
                    throw new ArgumentException("Trial End date must be less than end date");
            }

            // Access is checked after the argument checks, so malformed input fails with
            // ArgumentException before any privilege lookup. The caller needs the privilege and
            // must own the tenant or have it as a child tenant.
            CheckAccess(PrivilegeConstants.InsertTenantLicense, "Permission to access InsertTenantLicense method is denied!",
                        tenantLicense.TenantId);
            try
            {
                // Uses the cached package lookup, which normalises the id and throws
                // FormatException when PackageId is not a GUID.
                PackageDetails packageDetails = GetPackageDetailByPackageId(tenantLicense.PackageId);
                if (packageDetails == null)
                    throw new ArgumentException("Invalid packageId! Package details not found");
                // A caller-supplied PackageName is kept; only an empty one is taken from the
                // package.
                if (string.IsNullOrEmpty(tenantLicense.PackageName)) tenantLicense.PackageName = packageDetails.PackageName;
                
                // A trial period is derived only when the caller gave no TrialEndDate and the
                // package has ExpiryDays above zero. With ExpiryDays 30 and start S, TrialEndDate
                // becomes S plus 30 days. For an evaluation package, ValidityEnd is also forced to
                // S plus 30 days, replacing any supplied end.
                if (tenantLicense.TrialEndDate == null && packageDetails.ExpiryDays > 0)
                {
                    tenantLicense.TrialEndDate = tenantLicense.ValidityStart.AddDays(packageDetails.ExpiryDays);
                    if (packageDetails.IsEvaluation)
                        tenantLicense.ValidityEnd = tenantLicense.TrialEndDate;
                    // This re-check can fail only for a non-evaluation package. A caller end of S
                    // plus 10 days with ExpiryDays 30 gives a trial ending after the validity end,
                    // so it is rejected.
                    if (tenantLicense.TrialEndDate != null && tenantLicense.ValidityEnd != null)
                    {
                        if (tenantLicense.TrialEndDate.Value > tenantLicense.ValidityEnd)
                            throw new ArgumentException("Subscription end date is less than the package trial date settings!");
                    }
                }

                // The new license code comes back from the DAL. No cache entry is evicted here, so
                // a cached license for the tenant stays until it expires or is evicted elsewhere.
                return DALImplementationFactory.Resolve<ILicenseDAL>().InsertTenantLicense(tenantLicense);
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting inserting Tenant License", dbex);
            }
        }

        /// <summary>
        /// Update the tenant license
        /// </summary>
        /// <remarks>
        /// For the TenantLicenseCode argument, the existing license assigned to the tenant of the passed tenantLicense argument is inactivated and the passed license is enabled.
        /// Also the same is returned.
        /// </remarks>
        public string UpdateTenantLicense(TenantLicense tenantLicense)
        {
            Guard.Null("tenantLicense", tenantLicense);
            Guard.NullOrEmpty("tenantLicense.TenantLicenseCode", tenantLicense.TenantLicenseCode, true);
            Guard.NullOrEmpty("tenantLicense.TenantId", tenantLicense.TenantId, true);
            Guard.NullOrEmpty("tenantLicense.PackageId", tenantLicense.PackageId, true);
            // The same date-ordering rules as InsertTenantLicense apply, but ValidityStart has no
            // lower bound relative to the current time.
            if (tenantLicense.ValidityEnd != null)
            {
                if (tenantLicense.ValidityEnd.Value <= tenantLicense.ValidityStart)
                    throw new ArgumentException("Validity end date must be greater than start date");
            }
            if (tenantLicense.TrialEndDate != null)
            {
                if (tenantLicense.TrialEndDate.Value <= tenantLicense.ValidityStart)
                    throw new ArgumentException("Trial end date must be greater than start date");
            }
            if (tenantLicense.TrialEndDate != null && tenantLicense.ValidityEnd != null)
            {
                if (tenantLicense.TrialEndDate.Value > tenantLicense.ValidityEnd)
                    throw new ArgumentException("Trial End date must be less than end date");
            }
            // Needs the UpdateTenantLicense privilege and access to the target tenant, checked
            // before any tenant or license lookup.
            CheckAccess(PrivilegeConstants.UpdateTenantLicense, "Permission to access UpdateTenantLicense method is denied!", tenantLicense.TenantId);

            try
            {
                // The tenant record supplies the subject, the parent tenant id and the contact
                // addresses for the events and mails below.
                Tenant tenantInfo = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantLicense.TenantId);

                if (tenantInfo == null)
                    throw new ArgumentException("Invalid tenant identifier!");
                
                // Evicting first forces GetTenantLicense to read the current license from the
                // database, not a possibly stale cached copy.
                LicenseCacheService.RemoveTenantLicenseFromCache(tenantLicense.TenantId);
                TenantLicense existingLicense = GetTenantLicense(tenantLicense.TenantId);
             
                // Falls back to the inactive license, so a deactivated tenant can still be moved
                // to a new license.
                if (existingLicense == null)
                    existingLicense = GetInActiveTenantLicense(tenantLicense.TenantId);

                if (existingLicense == null)
                    throw new LicenseException("Tenant does not has a valid license! Cannot update with this license.");

                // Goes through the public wrapper to the same cached, GUID-normalising lookup that
                // InsertTenantLicense uses.
                PackageDetails packageDetails = this.GetPackageDetailsByPackageId(tenantLicense.PackageId);
                if (packageDetails == null)
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, 
                        "Invalid package Id! Package details not found for {0}", tenantLicense.PackageId));

                if (string.IsNullOrEmpty(tenantLicense.PackageName)) tenantLicense.PackageName = packageDetails.PackageName;
                // Empty price plan ids become null on both sides, so the equality test below
                // treats empty and missing as the same plan.
                if (string.IsNullOrEmpty(tenantLicense.PricePlanId))
                    tenantLicense.PricePlanId = null;
                if (string.IsNullOrEmpty(existingLicense.PricePlanId))
                    existingLicense.PricePlanId = null;

                string licenseCode = string.Empty;
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                // The same package (ignoring case), the same price plan and a start on the same
                // calendar day make this an in-place edit of the existing license. Anything else
                // is handled as a switch to a new license row.
                if (existingLicense.PackageId.Equals(tenantLicense.PackageId, StringComparison.OrdinalIgnoreCase) &&
                    existingLicense.PricePlanId == tenantLicense.PricePlanId &&
                    existingLicense.ValidityStart.Date == tenantLicense.ValidityStart.Date)
                {
                    // Nullable DateTime Equals compares values, and two nulls count as equal. When
                    // both the end and the trial dates match, nothing is written and the caller's
                    // code is echoed back.
                    if (existingLicense.ValidityEnd.Equals(tenantLicense.ValidityEnd) && existingLicense.TrialEndDate.Equals(tenantLicense.TrialEndDate))
                        return tenantLicense.TenantLicenseCode;
                    
                    // Writes the caller's object, so its TenantLicenseCode selects the row. This
                    // path runs without a transaction scope.
                    licenseCode = licenseDAL.UpdateTenantLicense(tenantLicense);
                    LicenseCacheService.RemoveTenantLicenseFromCache(tenantLicense.TenantId);
                    // An end at or before the current time deactivates the license. It raises the
                    // same deactivation event, with the same fields, as DeactivateTenantLicense.
                    if (tenantLicense.ValidityEnd != null && tenantLicense.ValidityEnd.Value <= DateTime.Now)
                    {
                        // the subscription is deactivated by this update
                        ServiceLocator.Resolve<IEventRegister>().RegisterEvent(new Event
                        {
                            EventId = "fc9980ec-36a6-e111-98c8-000000000000",
                            SubjectType = "Tenant",
                            SubjectId = tenantInfo.TenantDetails.TenantCode,
                            SubjectXmlValue = Extensions.SerializeToXml(tenantInfo),
                            ContextId = tenantLicense.TenantLicenseCode,
                            ContextType = "TenantLicense",
                            ContextXmlValue = Extensions.SerializeToXml(tenantLicense),
                            TenantId = tenantInfo.TenantDetails.ParentTenantId,
                            UserId = UserIdentity.UserId,
                            Priority = EventPriority.High,
                            Status = true
                        });

                        // The deactivation mail goes out only if the end date changed and the
                        // previous license was open-ended or had already ended on or before the
                        // start day. Example: an existing end of null and a new end one hour ago
                        // sends the mail. An existing end next week, moved to one hour ago, sends
                        // none, because next week is after the start day.
                        if (!existingLicense.ValidityEnd.Equals(tenantLicense.ValidityEnd) &&
                            (existingLicense.ValidityEnd == null || existingLicense.ValidityEnd.Value.Date <= tenantLicense.ValidityStart.Date))
                            SendLicenseMail(ConfigHelper.TenantLicenseDeactivateMail, tenantInfo, tenantLicense);
                    }
                    return licenseCode;
                }

                // A new license must start strictly after the existing one, compared to the
                // instant. This applies even to a same-day start that differs only in package or
                // price plan.
                if (tenantLicense.ValidityStart <= existingLicense.ValidityStart)
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, 
                        "Validity start date must be greater than previous license start date {0}", 
                        existingLicense.ValidityStart));

                // The target package must be one of the parent's non-evaluation packages that the
                // tenant's current metered usage still fits. A null list, returned when the tenant
                // has no parent, skips this check.
                var allLicensePackage = this.GetAssignableLicensePackages(tenantLicense.TenantId);
                if (allLicensePackage != null && !allLicensePackage.Any(x => x.LicensepackageId.Equals(tenantLicense.PackageId, StringComparison.OrdinalIgnoreCase) ))
                    throw new LicenseException("Cannot upgrade to the given package!");

                // The existing license is closed at the instant the new one starts, leaving
                // neither a gap nor an overlap.
                existingLicense.ValidityEnd = tenantLicense.ValidityStart;
                // Trial time is carried into the new license only for a non-evaluation package
                // with ExpiryDays, and only while the existing license's trial is still running.
                if (packageDetails.ExpiryDays > 0 && !packageDetails.IsEvaluation)
                {
                    if (existingLicense.TrialEndDate != null && existingLicense.TrialEndDate.Value > DateTime.Now)
                    {
                        // The earliest license by ValidityStart anchors the trial, so a package
                        // switch does not restart the trial.
                        TenantLicense oldTenantLicense = GetTenantLicenseHistory(tenantLicense.TenantId).OrderBy(x => x.ValidityStart).First();
                        if (tenantLicense.TrialEndDate == null)
                            tenantLicense.TrialEndDate = oldTenantLicense.ValidityStart.AddDays(packageDetails.ExpiryDays);
                        if (tenantLicense.TrialEndDate != null)
                        {
                            // The later of the anchored trial end and the existing trial end wins,
                            // replacing any TrialEndDate the caller sent. With a first start T0
                            // and ExpiryDays 30, an existing trial end of T0 plus 20 days becomes
                            // T0 plus 30, while an existing trial end of T0 plus 45 days is kept.
                            if (oldTenantLicense.ValidityStart.AddDays(packageDetails.ExpiryDays) < existingLicense.TrialEndDate.Value)
                                tenantLicense.TrialEndDate = existingLicense.TrialEndDate.Value;
                            else
                                tenantLicense.TrialEndDate = oldTenantLicense.ValidityStart.AddDays(packageDetails.ExpiryDays);
                            // A carried-over trial end that has already passed is cleared to null.
                            if (tenantLicense.TrialEndDate < DateTime.Now)
                                tenantLicense.TrialEndDate = null;
                        }                        
                    }
                }

                // Closing the old license, inserting the new one, registering the change event and
                // preparing the mail commit or roll back together.
                using (TransactionScope scope = new TransactionScope(
                                TransactionScopeOption.Required,
                                new TransactionOptions
                                { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    licenseDAL.UpdateTenantLicense(existingLicense);
                    // The DAL generates the new code, which is written back so that the event and
                    // the mail refer to the new license.
                    licenseCode = licenseDAL.InsertTenantLicense(tenantLicense);
                    tenantLicense.TenantLicenseCode = licenseCode;                    
                    LicenseCacheService.RemoveTenantLicenseFromCache(tenantLicense.TenantId);

                    // Registered through EventRegisterProxy, with the new license as context and
                    // the closed license as target. Unlike the deactivation event, no priority or
                    // status is set.
                    EventRegisterProxy.RegisterEvent(new Event
                    {
                        EventId = "ce9980ec-36a6-e111-98c8-000000000000",
                        TenantId = tenantInfo.TenantDetails.ParentTenantId,
                        UserId = UserIdentity.UserId,
                        SubjectId = tenantInfo.TenantDetails.TenantCode,
                        SubjectType = "Tenant",
                        SubjectXmlValue = Extensions.SerializeToXml(tenantInfo),
                        ContextId = tenantLicense.TenantLicenseCode,
                        ContextType = "TenantLicense",
                        ContextXmlValue = Extensions.SerializeToXml(tenantLicense),
                        TargetId = existingLicense.TenantLicenseCode,
                        TargetType = "TenantLicense",
                        TargetXmlValue = Extensions.SerializeToXml(existingLicense),
                    });

                    // SendSubscriptionChangedMail throws if the notification template is missing.
                    // That throw comes before Complete and so rolls back the license change; the
                    // mail itself is sent on a background task.
                    SendSubscriptionChangedMail(tenantInfo, tenantLicense, existingLicense);

                    scope.Complete();
                }
                
                // Returns the newly generated code, not the one that was passed in.
                return licenseCode;                
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting updating Tenant License", dbex);
            }
        }

        /// <summary>
        /// Deactivates the subscription for the given tenant
        /// </summary>
        public void DeactivateTenantLicense(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            // Guid.Parse normalises the id to lowercase hyphenated form before the access check
            // and the cache calls, and throws FormatException for non-GUID input.
            tenantId = Guid.Parse(tenantId).ToString();

            CheckAccess(PrivilegeConstants.UpdateTenantLicense, "Access denied to deactivate the tenant license!", tenantId);

            // The tenant lookup passes the caller's tenant id as a second argument.
            Tenant tenant = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId, UserIdentity.TenantID);
            if (tenant == null)
                throw new LicenseException("Invalid tenantId! Tenant not found!");

            // Only a currently valid license can be deactivated. GetTenantLicense already returns
            // null once the end has passed; the check below also covers an end equal to the
            // current time.
            TenantLicense tenantLicense = this.GetTenantLicense(tenantId);
            if (tenantLicense == null)
                throw new LicenseException("Valid Tenant license not available. Cannot deactivate.");

            if (tenantLicense.ValidityEnd.HasValue)
            {
                if (tenantLicense.ValidityEnd.Value <= DateTime.Now)
                    throw new LicenseException("Tenant was already deactivated!");
            }

            // Ending at the current instant makes every later GetTenantLicense call treat the
            // license as expired.
            tenantLicense.ValidityEnd = DateTime.Now;  
            try
            {                
                // The update and the cache eviction share a transaction. The event and the mail
                // follow only after commit, so a failed update sends neither.
                using (TransactionScope scope = new TransactionScope(
                            TransactionScopeOption.Required,
                            new TransactionOptions
                            { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    DALImplementationFactory.Resolve<ILicenseDAL>().UpdateTenantLicense(tenantLicense);
                    
                    LicenseCacheService.RemoveTenantLicenseFromCache(tenantId);

                    scope.Complete();
                }

                ServiceLocator.Resolve<IEventRegister>().RegisterEvent(new Event
                {
                    EventId = "fc9980ec-36a6-e111-98c8-000000000000",
                    SubjectType = "Tenant",
                    SubjectId = tenant.TenantDetails.TenantCode,
                    SubjectXmlValue = Extensions.SerializeToXml(tenant),
                    ContextId = tenantLicense.TenantLicenseCode,
                    ContextType = "TenantLicense",
                    ContextXmlValue = Extensions.SerializeToXml(tenantLicense),
                    TenantId = tenant.TenantDetails.ParentTenantId,
                    UserId = UserIdentity.UserId,
                    Priority = EventPriority.High,
                    Status = true
                });
                // Mail failures are handled inside SendLicenseMail and do not fail the
                // deactivation.
                SendLicenseMail(ConfigHelper.TenantLicenseDeactivateMail, tenant, tenantLicense);
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting deactivating Tenant License", dbex);
            }
        }

        /// <summary>
        /// Activates the subscription for the given tenant
        /// </summary>
        public void ActivateTenantLicense(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            // Unlike DeactivateTenantLicense, the id is not normalised here. CheckAccess compares
            // ids ignoring case.
            CheckAccess(PrivilegeConstants.UpdateTenantLicense, "Access denied to activate the tenant license!", tenantId);

            Tenant tenant = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId, UserIdentity.TenantID);
            if (tenant == null)
                throw new LicenseException("Invalid tenantId! Tenant not found!");

            // Activation is refused while a valid license exists.
            TenantLicense tenantLicense = this.GetTenantLicense(tenantId);
            if (tenantLicense != null)
                throw new LicenseException("Tenant license is already active.");

            // The latest inactive license serves as the template, and its package and other fields
            // are reused.
            tenantLicense = this.GetInActiveTenantLicense(tenantId);
            if (tenantLicense == null)
                throw new LicenseException("Tenant license is not available. Cannot activate!");

            // Restarting at the current time with no end and no trial makes the new row
            // open-ended. Trial time left on the old license is not carried over.
            tenantLicense.ValidityStart = DateTime.Now;
            tenantLicense.ValidityEnd = null;
            tenantLicense.TrialEndDate = null;
            // No DbException handler wraps this method, so database errors reach the caller
            // unwrapped.
            using (TransactionScope scope = new TransactionScope(
                            TransactionScopeOption.Required,
                            new TransactionOptions
                            { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();

                // Inserted as a new row, so the tenant gets a new license code, which the event
                // and mail below use.
                tenantLicense.TenantLicenseCode = licenseDAL.InsertTenantLicense(tenantLicense);
                
                LicenseCacheService.RemoveTenantLicenseFromCache(tenantId);

                scope.Complete();
            }

            // As in deactivation, the event and the mail come only after the transaction commits.
            ServiceLocator.Resolve<IEventRegister>().RegisterEvent(new Event
            {
                EventId = "fb9980ec-36a6-e111-98c8-000000000000",
                SubjectType = "Tenant",
                SubjectId = tenant.TenantDetails.TenantCode,
                SubjectXmlValue = Extensions.SerializeToXml(tenant),
                ContextId = tenantLicense.TenantLicenseCode,
                ContextType = "TenantLicense",
                ContextXmlValue = Extensions.SerializeToXml(tenantLicense),
                TenantId = tenant.TenantDetails.ParentTenantId,
                UserId = UserIdentity.UserId,
                Priority = EventPriority.High,
                Status = true
            });
            SendLicenseMail(ConfigHelper.TenantLicenseActivateMail, tenant, tenantLicense);
        }

        /// <summary>
        /// Searches the tenant licenses
        /// </summary>
        public Dictionary<Guid, TenantLicense> SearchTenantLicenses(
                                        TenantLicenseSearchCondition condition)
        {
            Guard.Null("condition", condition);
            try
            {
                // Without explicit tenant ids, the search covers the caller's immediate child
                // tenants, and it returns null when there are none. The chosen ids are written
                // back into the caller's condition object.
                if (condition.TenantIds == null || condition.TenantIds.Length == 0)
                {
                    var childTenants = ServiceLocator.Resolve<ITenantRelationService>().GetAllImmediateChildTenants(UserIdentity.TenantID);
                    if (childTenants == null || childTenants.Count == 0)
                        return null;

                    // Child keys are parsed as GUIDs, so a non-GUID key throws FormatException.
                    condition.TenantIds = childTenants.Keys.Select(x => Guid.Parse(x)).ToArray();
                }
                var licenses = DALImplementationFactory.Resolve<ILicenseDAL>().SearchTenantLicenses(condition);
                if (licenses != null && licenses.Count > 0)
                {
                    // Each result is enriched with package contents, like a single-license read.
                    foreach (TenantLicense tenantLicense in licenses.Values)
                    {
                        this.FillTenantLicensePackageDetails(tenantLicense);
                    }
                }

                return licenses;
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Error while searching tenant licenses", dbex);
            }
        }

        /// <summary>
        /// Sends a license notification to the tenant's contact and copies in the parent tenant's
        /// contact. The template is named by notificationName, and the parent tenant owns both the
        /// template lookup and the send. Lookups run on the calling thread, while building and
        /// sending run on a background task, so the caller does not wait and the catch below covers
        /// only the synchronous part.
        /// </summary>
        private static void SendLicenseMail(string notificationName, Tenant tenant, TenantLicense license)
        {
            try
            {
                var tenantId = tenant.TenantDetails.ParentTenantId;
                ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
                var parentInfo = tenantService.GetTenantDetailsByTenantId(tenantId, null);
                var notificationDetails = NotificationManagerDetails.GetNotificationDetailsByName(notificationName, tenantId);
                // A missing template is logged and skipped, not thrown, unlike
                // SendSubscriptionChangedMail.
                if (notificationDetails == null)
                {
                    LogService.Write(string.Format(CultureInfo.InvariantCulture, "Unable to fetch the notification details for the {0} Notification", notificationName));
                    return;
                }

                Task.Factory.StartNew(() =>
                {
                    // The template's destination and content are cast to email and text types. The
                    // tenant and the license become object placeholders.
                    EmailDestination emailDestination = (EmailDestination)notificationDetails.NotificationDestination;
                    TextMessageContent msgContent = (TextMessageContent)notificationDetails.NotificationContent;
                    NotificationPlaceholder placeholders = new NotificationPlaceholder();
                    placeholders.ObjectPlaceholders = new object[] { tenant, license };
                    // Keys is created when the new placeholder has none, so the defaults have a
                    // dictionary to add to.
                    placeholders.Keys = placeholders.Keys ?? (new Dictionary<string, string>());

                    IncludeNotificationDefaults(placeholders.Keys);
                    msgContent.Placeholder = placeholders;
                    emailDestination.RecipientAddress = tenant.ContactDetail.Email;
                    // TrackId ties the sent mail to the license code.
                    emailDestination.TrackId = license.TenantLicenseCode;
                    // The parent's address is copied in only when the parent record has a contact
                    // email.
                    if (parentInfo != null && parentInfo.ContactDetail != null && !string.IsNullOrEmpty(parentInfo.ContactDetail.Email))
                        emailDestination.SecondaryRecipientAddress = new string[] { parentInfo.ContactDetail.Email };

                    NotificationManagerDetails.ProcessAndSendNotification(
                                                    notificationDetails.NotificationId,
                                                    tenantId, msgContent, emailDestination);
                });
            }
            catch (Exception ex)
            {
                // Synchronous failures, such as a null TenantDetails, go to ExceptionService and
                // are not rethrown.
                ExceptionService.HandleException(ex);
            }
        }

        /// <summary>
        /// Adds four fixed support placeholders taken from ConfigHelper. Dictionary.Add throws
        /// ArgumentException if any of these keys is already present, so each dictionary may pass
        /// through here only once.
        /// </summary>
        private static void IncludeNotificationDefaults(Dictionary<string, string> notificationPlaceHolder)
        {
            if (notificationPlaceHolder == null)
                notificationPlaceHolder = new Dictionary<string, string>();
            notificationPlaceHolder.Add("Skype", ConfigHelper.ProductSupportSkypeName);
            notificationPlaceHolder.Add("Email", ConfigHelper.ProductSupportEmail);
            notificationPlaceHolder.Add("WebSite", ConfigHelper.ProductWebSite);
            notificationPlaceHolder.Add("SignatureName", ConfigHelper.ProductSupportSignatureName); 
        }

        /// <summary>
        /// Notifies the tenant that its package changed, copying in the parent's contact. It has no
        /// catch, so a missing template throws to the caller, which in UpdateTenantLicense is still
        /// inside the transaction.
        /// </summary>
        private static void SendSubscriptionChangedMail(Tenant tenant, TenantLicense currentTenantLicense, TenantLicense previousTenantLicense)
        {
            // Without a contact email, the mail is skipped and a log entry is written instead.
            if (tenant.ContactDetail == null || string.IsNullOrEmpty(tenant.ContactDetail.Email))
            {
                LogService.Write("Unable to send welcome email to the tenant {0}. Does not have valid contact email!", tenant.TenantDetails.TenantCode);
                return;
            }
            // Also skipped when LicenseExtensions.IsEqual reports the two licenses as equal.
            if (currentTenantLicense != null && previousTenantLicense != null && LicenseExtensions.IsEqual(previousTenantLicense, currentTenantLicense))
                return;

            string notificationCode = ConfigHelper.TenantSubscriptionChangedMail;

            var tenantId = tenant.TenantDetails.ParentTenantId;
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
            var parentInfo = tenantService.GetTenantDetailsByTenantId(tenantId, null);
            var notificationDetails = NotificationManagerDetails.GetNotificationDetailsByName(notificationCode, tenantId);
            if (notificationDetails == null)
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture, "Unable to fetch the notification details for the {0} Notification", notificationCode));

            Task.Factory.StartNew(() =>
            {
                var placeholders = new NotificationPlaceholder();
                // The licenses are supplied both by position and under named keys.
                placeholders.ObjectPlaceholders = new object[] { tenant, currentTenantLicense, previousTenantLicense };
                placeholders.ObjectValues = new Dictionary<string, object>();
                placeholders.ObjectValues.Add("Tenant", tenant);
                placeholders.ObjectValues.Add("CurrentTenantLicense", currentTenantLicense);
                placeholders.ObjectValues.Add("PreviousTenantLicense", previousTenantLicense);
                placeholders.Keys = new Dictionary<string, string>();
                placeholders.Keys.Add("PreviousPackageName", previousTenantLicense.PackageName);
                placeholders.Keys.Add("CurrentPackageName", currentTenantLicense.PackageName);
                // ChangedDate holds only the time of day of the new start, formatted with the
                // current culture.
                placeholders.Keys.Add("ChangedDate", currentTenantLicense.ValidityStart.ToLongTimeString());

                var emailDestination = (EmailDestination)notificationDetails.NotificationDestination;
                emailDestination.TrackId = currentTenantLicense.TenantLicenseCode;
                emailDestination.RecipientAddress = tenant.ContactDetail.Email;
                if (parentInfo != null && parentInfo.ContactDetail != null && !string.IsNullOrEmpty(parentInfo.ContactDetail.Email))
                    emailDestination.SecondaryRecipientAddress = new string[] { parentInfo.ContactDetail.Email };

                // Keys was already set above, so the existing dictionary is kept and the defaults
                // are added to it.
                placeholders.Keys = placeholders.Keys ?? new Dictionary<string, string>();
                IncludeNotificationDefaults(placeholders.Keys);
                // Passes the whole placeholder object instead of message content, unlike
                // SendLicenseMail.
                NotificationManagerDetails.ProcessAndSendNotification(notificationDetails.NotificationId, tenantId, placeholders, emailDestination);
            });
        }

        /// <summary>
        /// Copies the license's package contents onto the license: services with their modules,
        /// top-level modules, features and usages. It then adds the privileges of the license's
        /// features for its tenant. Each collection is replaced only when the package has entries
        /// for it; otherwise the license keeps what it already had.
        /// </summary>
        private void FillTenantLicensePackageDetails(TenantLicense tenantLicense)
        {
            if (tenantLicense == null)
                return;

            // Cached package lookup, which throws FormatException when PackageId is not a GUID.
            PackageDetails packageDetails = this.GetPackageDetailsByPackageId(tenantLicense.PackageId);
            if (packageDetails != null)
            {
                if (packageDetails.PackageServiceDetails != null && packageDetails.PackageServiceDetails.Count > 0)
                {
                    List<PackageService> packageServiceList = packageDetails.PackageServiceDetails.Values.ToList<PackageService>();
                    tenantLicense.LicenseServiceDetails = ConvertPackageServiceToService(packageServiceList);
                }

                if (packageDetails.PacakageModuleDetails != null && packageDetails.PacakageModuleDetails.Count > 0)
                {
                    List<PackageModule> packageModuleList = packageDetails.PacakageModuleDetails.Values.ToList<PackageModule>();
                    tenantLicense.LicenseModuleDetails = ConvertPackageModuleToModule(packageModuleList);
                }

                if (packageDetails.PacakgeFeatureDetails != null && packageDetails.PacakgeFeatureDetails.Count > 0)
                {
                    List<PackageFeature> packageFeatureList = packageDetails.PacakgeFeatureDetails.Values.ToList<PackageFeature>();
                    tenantLicense.LicenseFeatureDetails = ConvertPackageFeatureToFeature(packageFeatureList);
                }

                if (packageDetails.PackageUsageDetails != null && packageDetails.PackageUsageDetails.Count > 0)
                {
                    List<PackageUsage> packageUsageList = packageDetails.PackageUsageDetails.Values.ToList<PackageUsage>();
                    tenantLicense.LicenseUsageDetails = ConvertPackageUsageToUsage(packageUsageList);
                }
                // Privileges depend on the feature dictionary set just above, so this step must
                // run last.
                if (tenantLicense.LicenseFeatureDetails != null && tenantLicense.LicenseFeatureDetails.Count > 0)
                {
                    string[] featureIds = tenantLicense.LicenseFeatureDetails.Keys.ToArray<string>();
                    Dictionary<string, Privilege> privilegeDetails = ServiceLocator.Resolve<IPrivilegeService>().GetPrivilegesbyFeatureIds(featureIds, tenantLicense.TenantId);  
                    tenantLicense.LicensePrivilegeDetails = privilegeDetails;
                }
            }
        }

        /// <summary>
        /// Builds a service dictionary keyed by ServiceCode and converts each service's own modules
        /// through the module converter. Dictionary.Add throws on a repeated service code.
        /// </summary>
        private static Dictionary<string, Service> ConvertPackageServiceToService(List<PackageService> packageServiceList)
        {
            Dictionary<string, Service> serviceDetails = new Dictionary<string, Service>();
            foreach (PackageService packageService in packageServiceList)
            {
                Service service = new Service()
                {
                    ServiceCode = packageService.ServiceCode,
                    ServiceName = packageService.ServiceName,
                    ServiceDescription = packageService.ServiceDescription,
                };

                if (packageService.ModuleDetails != null && packageService.ModuleDetails.Count > 0)
                {
                    service.ModuleDetails = ConvertPackageModuleToModule(packageService.ModuleDetails.Values.ToList<PackageModule>());
                }
                serviceDetails.Add(service.ServiceCode, service);
            }
            return serviceDetails;
        }

        /// <summary>
        /// Builds a module dictionary keyed by ModuleCode. A module's feature and usage
        /// dictionaries are converted whenever they are non-null, and empty ones become empty
        /// dictionaries.
        /// </summary>
        private static Dictionary<string,Module> ConvertPackageModuleToModule(List<PackageModule> packageModuleList)
        {
            Dictionary<string,Module> moduleDetails = new Dictionary<string,Module>();
            foreach (PackageModule packageModule in packageModuleList)
            {
                Module module = new Module()
                {
                    ModuleCode = packageModule.ModuleCode,
                    ModuleName = packageModule.ModuleName,
                };

                if (packageModule.FeatureDetails != null && packageModule.FeatureDetails.Count >= 0)
                {
                    List<PackageFeature> packageFeatureList = packageModule.FeatureDetails.Values.ToList<PackageFeature>();
                    module.FeatureDetails = ConvertPackageFeatureToFeature(packageFeatureList);
                }

                if (packageModule.UsageDetails != null && packageModule.UsageDetails.Count >= 0)
                {
                    List<PackageUsage> packageUsageList = packageModule.UsageDetails.Values.ToList<PackageUsage>();
                    module.UsageDetails = ConvertPackageUsageToUsage(packageUsageList);
                }
                moduleDetails.Add(module.ModuleCode, module);
            }
            return moduleDetails;
        }

        /// <summary>
        /// Maps FeatureId to FeatureCode and ModuleId to FeatureModuleCode, keyed by FeatureId. A
        /// repeated id throws.
        /// </summary>
        private static Dictionary<string, Feature> ConvertPackageFeatureToFeature(List<PackageFeature> packageFeatureList)
        {
            Dictionary<string, Feature> featureDetails = new Dictionary<string,Feature>();
            foreach (PackageFeature packageFeature in packageFeatureList)
            {
                Feature feature = new Feature()
                {
                    FeatureCode = packageFeature.FeatureId,
                    FeatureName = packageFeature.FeatureName,
                    FeatureModuleCode = packageFeature.ModuleId
                };
                featureDetails.Add(feature.FeatureCode, feature);
            }
            return featureDetails;
        }

        /// <summary>
        /// Copies usage limits and billing flags field by field into Usage, keyed by UsageCode. A
        /// repeated code throws.
        /// </summary>
        private static Dictionary<string, Usage> ConvertPackageUsageToUsage(List<PackageUsage> packageUsageList)
        {
            Dictionary<string, Usage> usageDetails = new Dictionary<string, Usage>();
            foreach (PackageUsage packageUsage in packageUsageList)
            {
                Usage usage = new Usage()
                {
                    UsageCode = packageUsage.UsageCode,
                    UsageName = packageUsage.UsageName,
                    UsageModuleCode = packageUsage.ModuleId,
                    UsageTypeCode = packageUsage.UsageTypeCode,
                    UsageTypeName = packageUsage.UsageTypeName,
                    Threshold = packageUsage.UsageThreshold,
                    MaximumCapacityUsage = packageUsage.MaximumCapacity,
                    MinimumCapacityUsage = packageUsage.MinimumCapacity,
                    AllowOverUsage = packageUsage.AllowOverUsage,
                    CanGenerateInvoice = packageUsage.CanGenerateInvoice
                };
                usageDetails.Add(usage.UsageCode, usage);
            }
            return usageDetails;
        }

        /// <summary>
        /// Update the license for license package.
        /// </summary>
        public void UpdateLicenseForLicensePackage(TenantLicense tenantLicense)
        {
            // Needs UpdatePackage here and, through CreateLicenseForLicensePackage, the
            // InsertTenantLicense privilege as well.
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckPrivilege(PrivilegeConstants.UpdatePackage))
            {
                throw new UnauthorizedAccessException("Permission to access UpdateLicense method is denied.");
            }

            Guard.Null("tenantLicense", tenantLicense);
            // Only the license code is guarded here. TenantId and PackageId are guarded when the
            // create step runs.
            Guard.NullOrEmpty("tenantLicense", tenantLicense.TenantLicenseCode, true);
            try
            {
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                using (scope)
                {
                    // Removes the license's module, usage and feature rows and then rebuilds them
                    // from the package. CreateLicenseForLicensePackage's scope joins this one, so
                    // a failure there also rolls back these deletes.
                    licenseDAL.PermanentDeleteLicenseModule(tenantLicense.TenantLicenseCode);
                    licenseDAL.PermanentDeleteLicenseUsage(tenantLicense.TenantLicenseCode);
                    licenseDAL.PermanentDeleteLicenseFeature(tenantLicense.TenantLicenseCode);
                   
                    CreateLicenseForLicensePackage(tenantLicense);
                    
                    scope.Complete();
                }
            }
            catch (DbException dbex)
            {
                // The license is formatted into the message through its ToString.
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while updating the module license and usage license  for license package. Tenant License : {0}", 
                    tenantLicense), dbex);
            }
        }

        /// <summary>
        /// Retrieves all license package
        /// </summary>
        public List<LicensePackage> GetAllLicensePackage()
        {
            // Uses the caller's own tenant.
            return GetAllLicensePackage(UserIdentity.TenantID);
        }

        /// <summary>
        /// Retrieves all license package
        /// </summary>
        public List<LicensePackage> GetAllLicensePackage(string tenantId)
        {
            // Access is scoped to the given tenant. The raw tenantId is used for this check before
            // it is guarded and normalised below.
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckTenantAccessWithTenantScope(
                UserIdentity.UserId, PrivilegeConstants.ViewPackage, tenantId, new PackageDetails().EntityIdentifier,
                Model.FetchType.View, UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access GetAllLicensePackage method is denied.");
            }

            Guard.NullOrEmpty("tenantId", tenantId);
            tenantId = Guid.Parse(tenantId).ToString();
            // A tenant without a currently valid license cannot list packages.
            var tenantLicense = GetTenantLicense(tenantId);

            if (tenantLicense == null)
                throw new LicenseException("Tenant does not have valid license!");
            
            try
            {
                // The first argument is a fixed package id that this class passes to every
                // package-listing DAL call, alongside the tenant id.
                var package = DALImplementationFactory.Resolve<ILicenseDAL>().GetAllPackages("a8174fd7-808f-4cb1-a3e4-f3013684deee", tenantId);

                return package;
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting license packages", dbex);
            }
        }

        /// <summary>
        /// Retrieves all license package assignable to the given tenant
        /// </summary>
        public List<LicensePackage> GetAssignableLicensePackages(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            tenantId = Guid.Parse(tenantId).ToString();

            // The candidates are the parent's non-evaluation packages. Null means the tenant has
            // no parent.
            var package = GetParentLicensePackages(tenantId);
            if (package == null)
                return null;

            // The current license, or failing that an inactive one, supplies the usage codes to
            // meter.
            var tenantLicense = GetTenantLicense(tenantId);

            if (tenantLicense == null)
            {
                tenantLicense = GetInActiveTenantLicense(tenantId);
            }

            if (tenantLicense == null)
                throw new LicenseException("Tenant License not available! Cannot get assignalble package details!");
            // Without usages on the license, every candidate is assignable.
            if (tenantLicense.LicenseUsageDetails == null || tenantLicense.LicenseUsageDetails.Count == 0)
                return package;

            string[] usageIds = tenantLicense.LicenseUsageDetails.Keys.ToArray();
            IMeteringDAL meteringDAL = DALImplementationFactory.Resolve<IMeteringDAL>();
            ITenantRelationService relationService = ServiceLocator.Resolve<ITenantRelationService>();
            List<string> tenantIds = new List<string>() {tenantId};
            // Usage is gathered for the tenant together with every tenant returned as its child.
            var childTenants = relationService.GetAllChildTenants(tenantId);
            if (childTenants != null && childTenants.Count > 0)
            {
                tenantIds.AddRange(childTenants.Keys);
            }
            var meterUsages = meteringDAL.GetTenantWiseMeterUsages(tenantIds.ToArray(), usageIds);
            if (meterUsages == null || meterUsages.Count == 0)
                return package;

            // Totals are summed per usage code across those tenants. Example: the tenant used 60
            // of usage U and a child used 50, giving 110.
            Dictionary<string, double> usageDetails = new Dictionary<string, double>();
            foreach (var usageDetail in meterUsages)
            {
                foreach (var usage in usageDetail.Value)
                {
                    if (usageDetails.ContainsKey(usage.Key))
                        usageDetails[usage.Key] += usage.Value;
                    else
                        usageDetails.Add(usage.Key, usage.Value);
                }
            }

            List<LicensePackage> assignablePackages = new List<LicensePackage>();
            foreach (var singlePackage in package)
            {
                bool add = true;
                // Each candidate's limits come from the cached package lookup.
                var packageDetail = GetPackageDetailByPackageId(singlePackage.LicensepackageId);
                if (packageDetail.PackageUsageDetails != null && packageDetail.PackageUsageDetails.Count > 0)
                {
                    // Only usages with a MaximumCapacity limit a package, and a package is dropped
                    // as soon as one limit is below the total. With a total of 110, a maximum of
                    // 100 excludes the package, while 110 or 120 keeps it. A code outside the
                    // license's usages was not metered and counts as 0.
                    foreach (var usage in packageDetail.PackageUsageDetails.Values.Where(x => x.MaximumCapacity != null))
                    {
                        var meterUsage = usageDetails.ContainsKey(usage.UsageCode)
                                             ? usageDetails[usage.UsageCode]
                                             : 0;
                        if (usage.MaximumCapacity.Value < meterUsage)
                        {
                            add = false;
                            break;
                        }
                    }
                }

                if (add)
                    assignablePackages.Add(singlePackage);
            }
            return assignablePackages;
        }

        /// <summary>
        /// Lists the packages of the parent tenant, identified by its TenantCode, without
        /// evaluation packages. A null DAL result becomes an empty list, so null is returned only
        /// when there is no parent.
        /// </summary>
        private static List<LicensePackage> GetParentLicensePackages(string childTenantId)
        {
            var parentTenant = ServiceLocator.Resolve<ITenantRelationService>().GetParentTenant(childTenantId);

            if (parentTenant == null)
                return null;

            string parentTenantId = parentTenant.TenantCode;
            var package = DALImplementationFactory.Resolve<ILicenseDAL>().GetAllPackages("a8174fd7-808f-4cb1-a3e4-f3013684deee", parentTenantId);

            if (package == null)
                package = new List<LicensePackage>();
            package = package.Where(x => !x.IsEvaluation).ToList();
            return package;
        }

        /// <summary>
        /// Throws UnauthorizedAccessException with the given message unless the caller holds the
        /// privilege and the tenant is either the caller's own or among the caller's child tenants.
        /// Tenant ids are compared ignoring case.
        /// </summary>
        private static void CheckAccess(string privilege, string errorMessage, string tenantId)
        {
            IAccessControlService accessControlService = ServiceLocator.Resolve<IAccessControlService>();
            if (!accessControlService.CheckPrivilege(privilege))
                throw new UnauthorizedAccessException(errorMessage);

            if (!tenantId.Equals(UserIdentity.TenantID, StringComparison.OrdinalIgnoreCase))
            {
                var childTenants = ServiceLocator.Resolve<ITenantRelationService>().GetAllChildTenants(UserIdentity.TenantID);
                if (childTenants == null || !childTenants.Keys.Any(x => x.Equals(tenantId, StringComparison.OrdinalIgnoreCase)))
                    throw new UnauthorizedAccessException(errorMessage);
            }
        }

        /// <summary>
        /// Inserts the package.
        /// </summary>
        public string InsertPackage(PackageDetails licensePackageDetails)
        {
            // Only the AddPackage privilege is checked, with no tenant scope.
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckPrivilege(PrivilegeConstants.AddPackage))
            {
                throw new UnauthorizedAccessException("Permission to access InsertPackage method is denied.");
            }
            
            // Checks the name, description and ExpiryDays before any database access.
            ValidatePackageSize(licensePackageDetails);
            try
            {
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                // A duplicate name throws DataException, which is not a DbException and so reaches
                // the caller unwrapped.
                if (licenseDAL.CheckDupliucatePackageName(licensePackageDetails.PackageName, licensePackageDetails.PackageId, licensePackageDetails.TenantId))
                    throw new DataException("Package name already exists.");
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
                using (scope)
                {
                    // The pre-processor sees the package before it has an id.
                    IPreProcessorProvider preProcessor = ProcessorProviderFactory.GetPreProcessorProvider(PreProcessorName);
                    if (preProcessor != null && !preProcessor.PreProcessorInsert(licensePackageDetails, null))
                        throw new LicenseException("Pre processor inserted not successfully.");
                    
                    LicensePackage licensePackage = new LicensePackage();
                    licensePackage.Name = licensePackageDetails.PackageName;
                    licensePackage.Description = licensePackageDetails.PackageDescription;
                    licensePackage.Status = licensePackageDetails.Status;
                    licensePackage.IntegrateForBilling = licensePackageDetails.IntegrateForBilling;
                    licensePackage.IsEvaluation = licensePackageDetails.IsEvaluation;
                    licensePackage.ExpiryDays = licensePackageDetails.ExpiryDays;
                    licensePackage.TenantId = licensePackageDetails.TenantId;
                    // The DAL assigns the package id, which is stored on the input before the
                    // detail rows and the post-processor use it.
                    licensePackageDetails.PackageId = licenseDAL.InsertLicensepackage(licensePackage);

                   
                    // The detail inserts join this transaction, so any failing insert rolls back
                    // the package header as well.
                    CreatePackageDetails(licensePackageDetails);                                      

                    IPostProcessorProvider postProcessor = ProcessorProviderFactory.GetPostProcessorProvider(PostProcessorName);
                    if (postProcessor != null && !postProcessor.PostProcessorInsert(licensePackageDetails.PackageId, licensePackageDetails, null))
                        throw new LicenseException("Post Processor inserted not successfully.");

                    scope.Complete();
                }
                // Returns the new id, which the caller's object now also carries.
                return licensePackageDetails.PackageId;
            }
            catch (DbException dbex)
            {                
                throw new LicenseException("Exception while inserting license Package.", dbex);
            }
        }

        /// <summary>
        /// Updates the package.
        /// </summary>
        public string UpdatePackage(PackageDetails licensePackageDetails)
        {
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckPrivilege(PrivilegeConstants.UpdatePackage))
            {
                throw new UnauthorizedAccessException("Permission to access UpdatePackage method is denied.");
            }
            
            ValidatePackageSize(licensePackageDetails);
            // PackageId is guarded after ValidatePackageSize, so a missing name or tenant is
            // reported first.
            Guard.NullOrEmpty("licensePackageDetails.PackageId", licensePackageDetails.PackageId, true);
            try
            {
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                if (licenseDAL.CheckDupliucatePackageName(licensePackageDetails.PackageName, licensePackageDetails.PackageId, licensePackageDetails.TenantId))
                    throw new DataException("Package Name already exists.");
                
                TransactionOptions transactionOptions = new TransactionOptions();                
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(
                    TransactionScopeOption.Required, transactionOptions);

                using (scope)
                {
                    IPreProcessorProvider preProcessor = ProcessorProviderFactory.GetPreProcessorProvider(PreProcessorName);
                    if (preProcessor != null && !preProcessor.PreProcessorUpdate(licensePackageDetails.PackageId, licensePackageDetails, null))
                        throw new LicenseException("Pre processor updated not successfully.");

                    // The package entry is evicted both before the write and after it.
                    LicenseCacheService.RemovePackageDetailsFromCache(licensePackageDetails.PackageId);
                   
                    LicensePackage licensePackage = new LicensePackage();
                    licensePackage.LicensepackageId = licensePackageDetails.PackageId;
                    licensePackage.Name = licensePackageDetails.PackageName;
                    licensePackage.Description = licensePackageDetails.PackageDescription;
                    licensePackage.Status = licensePackageDetails.Status;
                    licensePackage.IntegrateForBilling = licensePackageDetails.IntegrateForBilling;
                    licensePackage.IsEvaluation = licensePackageDetails.IsEvaluation;
                    licensePackage.ExpiryDays = licensePackageDetails.ExpiryDays;
                    licensePackage.TenantId = licensePackageDetails.TenantId;

                    // Later steps use the id the DAL returns. An empty result throws below and
                    // rolls back.
                    licensePackageDetails.PackageId = licenseDAL.UpdateLicensePackage(licensePackage);

                    if (!string.IsNullOrEmpty(licensePackageDetails.PackageId))
                    {
                         // All four child sets are deleted and rebuilt from the input, so an
                         // update must carry the full set of services, modules, features and
                         // usages.
                         licenseDAL.PermanentDeleteServicesForPackage(licensePackageDetails.PackageId);
                         licenseDAL.PermanentDeleteModulesForPackage(licensePackageDetails.PackageId);
                         licenseDAL.PermanentDeleteFeaturesForPackage(licensePackageDetails.PackageId);
                         licenseDAL.PermanentDeleteUsagesForPackage(licensePackageDetails.PackageId);
                      
                        CreatePackageDetails(licensePackageDetails);
                    }
                    else
                        throw new LicenseException("Package details is not updated successfully.");

                    IPostProcessorProvider postProcessor = ProcessorProviderFactory.GetPostProcessorProvider(PostProcessorName);
                    if (postProcessor != null && !postProcessor.PostProcessorUpdate(licensePackageDetails.PackageId, licensePackageDetails, null))
                        throw new LicenseException("Post Processor updated not successfully.");

                    scope.Complete();

                    // Besides the package entry, the tenant's all-package cache and the whole
                    // license cache are cleared, because cached tenant licenses embed package
                    // contents.
                    LicenseCacheService.RemovePackageDetailsFromCache(licensePackageDetails.PackageId);
                    LicenseCacheService.RemoveAllPackageDetailsFromCache(licensePackage.TenantId);
                    LicenseCacheService.ClearLicenseCache();
                    // Returns the id that was passed in.
                    return licensePackage.LicensepackageId;
                }
            }
            catch (DbException dbex)
            {               
                throw new LicenseException("Exception while updating license Package.", dbex);
            }
        }

        /// <summary>
        /// Creates the license for license package.
        /// </summary>
        public void CreateLicenseForLicensePackage(TenantLicense tenantLicense)
        {
            // Requires only the InsertTenantLicense privilege.
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckPrivilege(PrivilegeConstants.InsertTenantLicense))
            {
                throw new UnauthorizedAccessException("Permission to access CreateLicenseForLicensePackage method is denied.");
            }

            Guard.Null("tenantLicense", tenantLicense);
            Guard.NullOrEmpty("tenantLicense", tenantLicense.TenantId, true);
            Guard.NullOrEmpty("tenantLicense", tenantLicense.PackageId, true);

            try
            {
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                using (scope)
                {
                    // Reads the package straight from the DAL, bypassing the cache, and does not
                    // normalise the id.
                    PackageDetails licensePackageDetails = licenseDAL.GetPackageDetailsByPackageId(tenantLicense.PackageId);
                    if (licensePackageDetails == null)
                        throw new LicenseException("Modules ,Usages and Features for license package is null orEmpty.");

                    if (licensePackageDetails.PacakageModuleDetails != null && licensePackageDetails.PacakageModuleDetails.Count > 0)
                    {
                        foreach (PackageModule packageModule in licensePackageDetails.PacakageModuleDetails.Values.ToList<PackageModule>())
                        {
                            // An empty module code throws inside the scope, which undoes the rows
                            // already inserted.
                            if (string.IsNullOrEmpty(packageModule.ModuleCode))
                                throw new ArgumentException("Module Code is Null or Empty.");

                            LicenseModule licenseModule = new LicenseModule();
                            // Each module license takes the tenant license's user count and start.
                            // TenantLicenseCode links the rows, so the license must already carry
                            // its code.
                            licenseModule.NumberOfUsers = tenantLicense.NumberOfUsers;
                            licenseModule.PurchasedModuleCode = packageModule.ModuleCode;
                            licenseModule.TenantLicenseCode = tenantLicense.TenantLicenseCode;
                            licenseModule.ValidityStart = tenantLicense.ValidityStart;
                            licenseModule.ModuleLicenseId = licenseDAL.InsertModuleLicense(licenseModule);
                            if (string.IsNullOrEmpty(licenseModule.ModuleLicenseId))
                                throw new LicenseException("License for module is not inserted successfully.");
                        }

                    }

                    if (licensePackageDetails.PackageUsageDetails != null && licensePackageDetails.PackageUsageDetails.Count > 0)
                    {
                        foreach (PackageUsage packageUsage in licensePackageDetails.PackageUsageDetails.Values.ToList<PackageUsage>())
                        {
                            if (string.IsNullOrEmpty(packageUsage.UsageCode))
                                throw new ArgumentException("UsageCode is null or Empty");

                            LicenseUsage licenseUsage = new LicenseUsage();
                            // A usage license carries only the license link and the usage code.
                            licenseUsage.TenantLicenseCode = tenantLicense.TenantLicenseCode;
                            licenseUsage.UsageCode = packageUsage.UsageCode;
                            licenseUsage.LicenseUsageCode = licenseDAL.InsertLicenseUsage(licenseUsage);
                            if (string.IsNullOrEmpty(licenseUsage.LicenseUsageCode))
                                throw new LicenseException("License for usage is not created successfully.");
                        }
                    }

                    if (licensePackageDetails.PacakgeFeatureDetails != null && licensePackageDetails.PacakgeFeatureDetails.Count > 0)
                    {
                        foreach (PackageFeature packageFeature in licensePackageDetails.PacakgeFeatureDetails.Values.ToList<PackageFeature>())
                        {
                            if (string.IsNullOrEmpty(packageFeature.FeatureId))
                                throw new ArgumentException("FeatureId is null or Empty", "licenseFeatureDetails.FeatureId");

                            LicenseFeature licenseFeature = new LicenseFeature();
                            licenseFeature.FeatureCode = packageFeature.FeatureId;
                            licenseFeature.TenantLicenseCode = tenantLicense.TenantLicenseCode;
                            // A feature license starts with the tenant license.
                            licenseFeature.ValidityStartDate = tenantLicense.ValidityStart;
                            licenseFeature.LicenseFeatureID = licenseDAL.InsertLicenseFeature(licenseFeature);
                            if (string.IsNullOrEmpty(licenseFeature.LicenseFeatureID))
                                throw new LicenseException("License for feature is not created successfully.");
                        }

                    }

                    scope.Complete();

                }
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while inserting the module license and usage license  for license package.", dbex);
            }
        }

        /// <summary>
        /// Deletes the license package.
        /// </summary>
        public void DeleteLicensePackage(string packageId)
        {
            // The package is read first because the access check is scoped to its owning tenant.
            // An unknown id throws LicenseException, and a non-GUID id throws FormatException
            // before the guard below runs.
            PackageDetails packageDetails = this.GetPackageDetailsByPackageId(packageId);
            if (packageDetails == null)
                throw new LicenseException("Package Details not available for this package id.");
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckTenantAccessWithTenantScope(
              UserIdentity.UserId, PrivilegeConstants.DeletePackage, packageDetails.TenantId, new PackageDetails().EntityIdentifier,
              Model.FetchType.Delete, UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access DeleteLicensePackage method is denied.");
            }

            Guard.NullOrEmpty("packageId", packageId);
            try
            {
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
               
                using (scope)
                {
                    IPreProcessorProvider preProcessor = ProcessorProviderFactory.GetPreProcessorProvider(PreProcessorName);
                    if (preProcessor != null && !preProcessor.PreProcessorDelete(packageId, null, null))
                        throw new LicenseException("Pre processor deleted not successfully.");

                    ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                    // The pre-processor, the DAL delete and the post-processor share one
                    // transaction, so a false from either hook rolls back the delete.
                    licenseDAL.DeleteLicensePackage(packageId);                    

                    IPostProcessorProvider postProcessor = ProcessorProviderFactory.GetPostProcessorProvider(PostProcessorName);
                    if (postProcessor != null && !postProcessor.PostProcessorDelete(packageId, null, null))
                        throw new LicenseException("Post Processor deleted not successfully.");

                    scope.Complete();

                    // Runs after Complete and removes only this package's entry, not the tenant's
                    // all-package cache.
                    LicenseCacheService.RemovePackageDetailsFromCache(packageId);
                }

            }
            catch (DbException dbex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while deleting the license package details. Package Id : {0}",
                    packageId), dbex);
            }
        }

        /// <summary>
        /// Permanently deletes the license package.
        /// </summary>
        public void PermanentDeleteLicensePackage(string packageId)
        {
            // As in DeleteLicensePackage, the package is read first to find the tenant that scopes
            // the access check.
            PackageDetails packageDetails = this.GetPackageDetailsByPackageId(packageId);
            if (packageDetails == null)
                throw new LicenseException("Package Details not available for this package id.");
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckTenantAccessWithTenantScope(
              UserIdentity.UserId, PrivilegeConstants.DeletePackage, packageDetails.TenantId, new PackageDetails().EntityIdentifier,
              Model.FetchType.Delete, UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access PermanentDeleteLicensePackage method is denied.");
            }
            
            Guard.NullOrEmpty("packageId", packageId);
            try
            {
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
               
                using (scope)
                {
                    IPreProcessorProvider preProcessor = ProcessorProviderFactory.GetPreProcessorProvider(PreProcessorName);
                    if (preProcessor != null && !preProcessor.PreProcessorPermanentDelete(packageId, null, null))
                        throw new LicenseException("Pre processor permanent deleted not successfully.");

                    ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                    // The DAL's permanent delete runs between the two permanent-delete hooks in
                    // one transaction.
                    licenseDAL.PermanentDeleteLicensePackage(packageId);                    
                    
                    IPostProcessorProvider postProcessor = ProcessorProviderFactory.GetPostProcessorProvider(PostProcessorName);
                    if (postProcessor != null && !postProcessor.PostProcessorPermanentDelete(packageId, null, null))
                        throw new LicenseException("Post Processor permanent deleted not successfully.");

                    scope.Complete();

                    // Only this package's cache entry is removed.
                    LicenseCacheService.RemovePackageDetailsFromCache(packageId);
                }

            }
            catch (DbException dbex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while deleting the license package details.PackageId : {0}",
                    packageId), dbex);
            }
        }

        /// <summary>
        /// Gets the all package details.
        /// </summary>
        public Dictionary<string, PackageDetails> GetAllPackageDetails()
        {
            // Uses the caller's own tenant.
            return this.GetAllPackageDetails(UserIdentity.TenantID);
        }

        /// <summary>
        /// Gets the all package details for given tenant.
        /// </summary>
        public Dictionary<string, PackageDetails> GetAllPackageDetails(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            tenantId = Guid.Parse(tenantId).ToString();
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckTenantAccessWithTenantScope(
                UserIdentity.UserId, PrivilegeConstants.ViewPackage, tenantId, new PackageDetails().EntityIdentifier,
                Model.FetchType.View, UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access GetAllPackageDetails method is denied.");
            }

            // Cached per normalised tenant id. On a miss, the DAL result is added to the cache.
            Dictionary<string, PackageDetails> packageDetails = LicenseCacheService.GetAllPackageDetailsFromCache(tenantId);
            if (packageDetails == null)
            {
                try
                {
                    // Passes the same fixed package id as the other listing calls.
                    packageDetails = DALImplementationFactory.Resolve<ILicenseDAL>().GetAllPackageDetails("a8174fd7-808f-4cb1-a3e4-f3013684deee", tenantId);

                    LicenseCacheService.AddAllPackageDetailsToCache(packageDetails, tenantId);
                }
                catch (DbException dbex)
                {
                    throw new LicenseException("Exception while getting the all package details.", dbex);
                }
            }
            return packageDetails;
        }

        /// <summary>
        /// Gets the un restricted package.
        /// </summary>
        public PackageDetails GetUnRestrictedPackage()
        {
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckPrivilege(PrivilegeConstants.ViewPackage))
            {
                throw new UnauthorizedAccessException("Permission to access GetUnRestrictedPackage method is denied.");
            }

            // Returns the package with that fixed id through the cached lookup, after a plain
            // ViewPackage privilege check.
            return GetPackageDetailByPackageId("a8174fd7-808f-4cb1-a3e4-f3013684deee");
        }

        /// <summary>
        /// Gets the package details.
        /// </summary>
        public Dictionary<string, PackageDetails> GetPackageDetails()
        {
            // Both overloads share GetPackageDetailsList, which normalises the id and checks
            // access.
            return GetPackageDetailsList(UserIdentity.TenantID);
        }

        /// <summary>
        /// Gets the package details of the given tenant.
        /// </summary>
        public Dictionary<string, PackageDetails> GetPackageDetails(string tenantId)
        {
            return GetPackageDetailsList(tenantId);
        }

        /// <summary>
        /// Gets the package details by package id.
        /// </summary>
        public PackageDetails GetPackageDetailsByPackageId(string packageId)
        {
            // Public wrapper over the private cached lookup.
            return GetPackageDetailByPackageId(packageId);
        }

        /// <summary>
        /// Gets the assignable service, module, feature, usage details by package id.
        /// </summary>
        public PackageDetails GetAssignablePackageDetailsByPackageId(string packageId)
        {
            Guard.NullOrEmpty("packageId", packageId);
            // Normalised but not cached, unlike GetPackageDetailsByPackageId.
            packageId = Guid.Parse(packageId).ToString();
            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetAssignablePackageDetailsByPackageId(packageId);
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting the all package details.", dbex);
            }
        }

        /// <summary>
        /// Gets all services.
        /// </summary>
        public Dictionary<string, Service> GetAllServices()
        {
            // Served by CelloConfigurationManager instead of ILicenseDAL, with no access check and
            // no DbException wrapping.
            return new Configuration.CelloConfigurationManager().GetAllServices();
        }

        /// <summary>
        /// Gets the service by id.
        /// </summary>
        public Service GetService(string serviceId)
        {
            Guard.NullOrEmpty("serviceId", serviceId);
            return new Configuration.CelloConfigurationManager().GetService(serviceId);
        }

        /// <summary>
        /// Gets modules corresponding to the service ids.
        /// </summary>
        public Dictionary<string, Dictionary<string, Module>> GetModuleByServiceIds(string[] serviceIds)
        {
            // A null or empty array is rejected before the lookup.
            Guard.NullOrEmptyEnumerable("serviceIds", serviceIds);
            return new Configuration.CelloConfigurationManager().GetModuleByServiceIds(serviceIds);
        }
        
        /// <summary>
        /// Gets the service details by given role id.
        /// </summary>
        public Dictionary<string, Service> GetServicesByRoleId(string roleId)
        {
            Guard.NullOrEmpty("roleId", roleId);
            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetServicesByRoleId(roleId);
            }
            catch (DbException dbex)
            {
                // Service mapping failures use ServiceMappingException instead of
                // LicenseException.
                throw new ServiceMappingException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching service details by role Id - Role Identifier : {0}.", roleId), dbex);
            }
        }

        /// <summary>
        /// Gets the service details by given role ids.
        /// </summary>
        public Dictionary<string, Service> GetServicesByRoleIds(string[] roleIds)
        {
            Guard.NullOrEmptyEnumerable("roleIds", roleIds);
            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetServicesByRoleIds(roleIds);
            }
            catch (DbException dbex)
            {  
                throw new ServiceMappingException("Exception while fetching service details by role Ids", dbex);
            }
        }

        /// <summary>
        /// Updates the role services. Add or remove based on the contents in the given list.
        /// </summary>
        public void UpdateRoleServices(string roleId, string[] serviceIds)
        {
            Guard.NullOrEmpty("roleId", roleId);
            // The current services are read first, and whatever the requested list does not name
            // will be removed. Example: existing A, B and C with a request for B and D deletes A
            // and C, then sends B and D to the DAL.
            Dictionary<string, Service> existingServices = this.GetServicesByRoleId(roleId);
            // A null or empty request leaves every existing service marked for removal, and the
            // update step below is then skipped.
            if (serviceIds != null && existingServices != null && existingServices.Count > 0)
            {
                foreach (string serviceId in serviceIds)
                {
                    if (existingServices.Keys.Contains(serviceId))
                        existingServices.Remove(serviceId);
                }
            }
            try
            {
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
                // DeleteRoleServices and the DAL update join this scope, so removal and update
                // commit together. DeleteRoleServices wraps its own DbException as
                // ServiceMappingException, which passes the catch below unchanged.
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                using (scope)
                {
                    //if there are services to be disassociated remove them
                    if (existingServices != null && existingServices.Count > 0)
                        this.DeleteRoleServices(roleId, existingServices.Keys.ToArray());

                    //update with new service list
                    if (serviceIds != null && serviceIds.Count() > 0)
                        licenseDAL.UpdateRoleServices(roleId, serviceIds);

                    scope.Complete();
                }
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while updating role services.", dbex);
            }
        }

        /// <summary>
        /// Deletes the given role services.
        /// </summary>
        public void DeleteRoleServices(string roleId, string[] serviceIds)
        {
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("serviceIds", serviceIds);
            ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
            try
            {
                // Called on its own, this delete runs without a transaction scope of its own.
                licenseDAL.DeleteRoleServices(roleId, serviceIds);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while deleting role services.", dbex);
            }
        }

        /// <summary>
        /// Gets the service details corresponding to the given UserId.
        /// </summary>
        public Dictionary<string, Service> GetServicesByUserId(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetServicesByUserId(userId);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching service details by User Id - User Identifier : {0}.", userId), dbex);
            }
        }

        /// <summary>
        /// Gets the service details by given user ids.
        /// </summary>
        public Dictionary<string, Service> GetServicesByUserIds(string[] userIds)
        {
            Guard.NullOrEmptyEnumerable("userIds", userIds);
            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetServicesByUserIds(userIds);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while fetching service details by User Ids", dbex);
            }
        }

        /// <summary>
        /// Updates the user services. Add or remove based on the contents in the given list.
        /// </summary>
        public void UpdateUserServices(string userId, string[] serviceIds)
        {
            Guard.NullOrEmpty("userId", userId);
            // Same diff as UpdateRoleServices: existing services that the request does not name
            // are deleted, then the full requested list goes to the DAL.
            Dictionary<string, Service> existingServices = this.GetServicesByUserId(userId);
            if (serviceIds != null && existingServices!=null && existingServices.Count > 0)
            {
                foreach (string serviceId in serviceIds)
                {
                    if (existingServices.Keys.Contains(serviceId))
                        existingServices.Remove(serviceId);
                }
            }

            try
            {
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
                // The delete and the update join this scope and commit together.
                ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
                using (scope)
                {
                    //if there are services to be disassociated remove them
                    if (existingServices != null && existingServices.Count > 0)
                        this.DeleteUserServices(userId, existingServices.Keys.ToArray());

                    //update with new service list
                    if (serviceIds != null && serviceIds.Count() > 0)
                        licenseDAL.UpdateUserServices(userId, serviceIds);

                    scope.Complete();
                }
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while updating user services.", dbex);
            }
        }

        /// <summary>
        /// Deletes the given user services.
        /// </summary>
        public void DeleteUserServices(string userId, string[] serviceIds)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmptyEnumerable("serviceIds", serviceIds);
            ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
            try
            {
                licenseDAL.DeleteUserServices(userId, serviceIds);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while deleting user services.", dbex);
            }
        }

        /// <summary>
        /// Gets the active and future service details by given tenant id.
        /// </summary>
        /// <returns>Dictionary of Service Id and TenantServiceMapping as key and value pair</returns>
        public Dictionary<string, TenantServiceMapping> GetActiveAndFutureTenantServicesByTenantId(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                // The true flag asks the DAL for active and future mappings.
                // GetTenantServicesByTenantId calls the overload without it.
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetTenantServicesByTenantId(tenantId, true);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching tenant service details by tenant Id - Tenant Identifier : {0}.", tenantId), dbex);
            }


        }

        /// <summary>
        /// Gets the tenant service details corresponding to the given tenant id.
        /// </summary>
        ///<returns>Returns the dictionary with service mapping id as key and tenant service mapping as the values</returns>
        public Dictionary<string, TenantServiceMapping> GetTenantServicesByTenantId(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetTenantServicesByTenantId(tenantId);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching tenant service details by tenant Id - Tenant Identifier : {0}.", tenantId), dbex);
            }
        }

        /// <summary>
        /// Gets the tenant service details by tenant service mapping id.
        /// </summary>
        public TenantServiceMapping GetTenantServiceByMappingId(string tenantServiceMappingId)
        {
            Guard.NullOrEmpty("tenantServiceMappingId", tenantServiceMappingId);
            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetTenantServiceByMappingId(tenantServiceMappingId);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException(string.Format(CultureInfo.InvariantCulture,
                    "Exception while fetching tenant service details by tenantService Id - TenantService Identifier : {0}.", tenantServiceMappingId), dbex);
            }
        }

        /// <summary>
        /// Inserts the tenant service details.
        /// </summary>
        public string InsertTenantService(TenantServiceMapping tenantServiceMapping)
        {
            Guard.Null("tenantServiceMapping", tenantServiceMapping);
            Guard.NullOrEmpty("tenantServiceMapping", tenantServiceMapping.ServiceId, true);
            Guard.NullOrEmpty("tenantServiceMapping", tenantServiceMapping.TenantId, true);
            // StartDate must be set; a null one throws ArgumentNullException naming the mapping.
            if (tenantServiceMapping.StartDate == null)
                throw new ArgumentNullException("tenantServiceMapping", "Specify a valid Start Date!");

            // The end may be today, because it is compared against midnight today; only ends on
            // earlier days fail.
            if (tenantServiceMapping.EndDate != null && tenantServiceMapping.EndDate.Value < DateTime.Now.Date)
                throw new ServiceMappingException(string.Format(CultureInfo.InvariantCulture,
                                                        "Service End Date Should be greater than Today ({0})", DateTime.Now));

            ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
            try
            {
                // The DAL decides overlap, and true refuses the insert.
                bool overLappingService = licenseDAL.CheckTenantServicePeriod(tenantServiceMapping);
                if (overLappingService)
                    throw new ServiceMappingException("Service Period is not valid! It overlaps with active service period.");
                return licenseDAL.InsertTenantService(tenantServiceMapping);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while inserting tenant service details.", dbex);
            }
        }

        /// <summary>
        /// Updates the tenant service details.
        /// </summary>
        public void UpdateTenantService(TenantServiceMapping tenantServiceMapping)
        {
            Guard.Null("tenantServiceMapping", tenantServiceMapping);
            Guard.NullOrEmpty("tenantServiceMapping", tenantServiceMapping.TenantServiceMappingId, true);
            Guard.NullOrEmpty("tenantServiceMapping", tenantServiceMapping.ServiceId, true);
            Guard.NullOrEmpty("tenantServiceMapping", tenantServiceMapping.TenantId, true);
            if (tenantServiceMapping.StartDate == null)
                throw new ArgumentNullException("tenantServiceMapping", "Specify a valid Start Date!");
            if (tenantServiceMapping.EndDate != null && tenantServiceMapping.EndDate.Value < DateTime.Now.Date)
                throw new ServiceMappingException(string.Format(CultureInfo.InvariantCulture,
                                                        "Service End Date Should be greater than Today ({0})", DateTime.Now));

            ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
            try
            {
                // The same overlap check runs on update before the write.
                bool overLappingService = licenseDAL.CheckTenantServicePeriod(tenantServiceMapping);
                if (overLappingService)
                    throw new ServiceMappingException("Service Period is not valid! It overlaps with active service period.");
                licenseDAL.UpdateTenantService(tenantServiceMapping);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while updating tenant service details.", dbex);
            }
        }

        /// <summary>
        /// Deletes the tenant service details.
        /// </summary>
        public void DeleteTenantService(string tenantServiceMappingId)
        {
            Guard.NullOrEmpty("tenantServiceMappingId", tenantServiceMappingId);
            ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
            try
            {
                licenseDAL.DeleteTenantService(tenantServiceMappingId);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while deleting tenant service details.", dbex);
            }
        }

        /// <summary>
        /// Deletes the tenant service details.
        /// </summary>
        public void DeleteTenantServices(string[] tenantServiceMappingIds)
        {
            Guard.NullOrEmptyEnumerable("tenantServiceMappingIds", tenantServiceMappingIds);
            ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
            try
            {
                licenseDAL.DeleteTenantServices(tenantServiceMappingIds);
            }
            catch (DbException dbex)
            {
                throw new ServiceMappingException("Exception while deleting tenant service details.", dbex);
            }
        }

        /// <summary>
        /// Gets all modules.
        /// </summary>
        public Dictionary<string, Module> GetAllModules()
        {
            return new Configuration.CelloConfigurationManager().GetAllModules();
        }

        /// <summary>
        /// Gets the features corresponding to the given module ids.
        /// </summary>
        public Dictionary<string, Dictionary<string, Feature>> GetFeatureByModuleIds(string[] moduleIds)
        {
            Guard.NullOrEmptyEnumerable("moduleIds", moduleIds);
            Configuration.CelloConfigurationManager celloConfigurationManager = new Configuration.CelloConfigurationManager();
            Dictionary<string, Dictionary<string, Feature>> featureDetails = new Dictionary<string, Dictionary<string, Feature>>();
            // Empty ids and modules without features are skipped. A repeated module id throws from
            // Dictionary.Add.
            foreach (string moduleId in moduleIds)
            {
                if (!string.IsNullOrEmpty(moduleId))
                {
                    Dictionary<string, Feature> features = celloConfigurationManager.GetFeatures(moduleId);
                    if (features != null)
                        featureDetails.Add(moduleId, features);
                }
            }
            return featureDetails;
        }

        /// <summary>
        /// Gets the features corresponding to the given service ids.
        /// </summary>
        public Dictionary<string, Dictionary<string, Feature>> GetFeatureByServiceIds(string[] serviceIds)
        {
            Guard.NullOrEmptyEnumerable("serviceIds", serviceIds);

            Dictionary<string, Dictionary<string, Module>> moduleDetails = this.GetModuleByServiceIds(serviceIds);
            if (moduleDetails != null)
            {
                // The module ids of every service are flattened into one list for a single feature
                // lookup.
                string[] moduleIds = moduleDetails.SelectMany(x => x.Value.Keys.ToArray()).ToArray();
                Dictionary<string, Dictionary<string, Feature>> featDetails = this.GetFeatureByModuleIds(moduleIds);

                Dictionary<string, Dictionary<string, Feature>> featureDetails =
                    new Dictionary<string, Dictionary<string, Feature>>();

                // Features are regrouped by service: each module's features merge into its
                // service's dictionary, and later modules overwrite the same keys. Service S with
                // modules M1 (f1, f2) and M2 (f3) yields S with f1, f2 and f3. A service whose
                // modules have no features is left out.
                foreach (var moduleDetail in moduleDetails)
                {
                    foreach (var module in moduleDetail.Value)
                    {
                        if (featDetails.ContainsKey(module.Key))
                        {
                            if (!featureDetails.ContainsKey(moduleDetail.Key))
                                featureDetails.Add(moduleDetail.Key, new Dictionary<string, Feature>());
                            foreach (var feature in featDetails[module.Key])
                                featureDetails[moduleDetail.Key][feature.Key] = feature.Value;
                        }
                    }
                }
                return featureDetails;
            }
            // Null only when the module lookup returned null.
            return null;
        }

        /// <summary>
        /// Gets the usages corresponding to the given module ids.
        /// </summary>
        public Dictionary<string, Dictionary<string, Usage>> GetUsageByModuleIds(string[] moduleIds)
        {
            Guard.NullOrEmptyEnumerable("moduleIds", moduleIds);
            try
            {
                // Configuration lookup where only a DbException is rewrapped.
                return new Configuration.CelloConfigurationManager().GetUsages(moduleIds);
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting usage details.", dbex);
            }
        }

        /// <summary>
        /// Get all the tenant subscription usages corresponding to the given usage Type and tenant id
        /// </summary>
        public List<Usage> GetLicenseUsageDetailsByUsageType(string usageType, string tenantId)
        {
            Guard.NullOrEmpty("usageType", usageType);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Uses the valid, cached license, and returns null when there is none or it has no
                // usages.
                var tenantLicense = GetTenantLicense(tenantId);
                if (tenantLicense == null || tenantLicense.LicenseUsageDetails == null ||
                    tenantLicense.LicenseUsageDetails.Count < 1)
                    return null;

                // Filters by UsageTypeName ignoring case. No match yields an empty list, not null.
                return
                    tenantLicense.LicenseUsageDetails.Values.Where(x => x.UsageTypeName.Equals(usageType, StringComparison.OrdinalIgnoreCase))
                        .ToList();
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting the usage details.", dbex);
            }
        }

        /// <summary>
        /// Resets the tenant license billing period blocked usage amount
        /// </summary>
        public void ResetBillingPeriodBlockedUsageAmount(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            // Only usages whose type name is BLOCKUSAGE are reset, and nothing happens when there
            // are none.
            List<Usage> blockedUsages = GetLicenseUsageDetailsByUsageType("BLOCKUSAGE", tenantId);
            if (blockedUsages == null || blockedUsages.Count < 1)
                return;

            string[] usageCodes = blockedUsages.Select(x => x.UsageCode).ToArray();
            // The metering service resets all the codes in one call. A false result throws
            // LicenseException.
            if (!ServiceLocator.Resolve<IMeteringService>().ResetMeterUsage(tenantId, usageCodes))
                throw new LicenseException("Error while resetting the usage amount.");
        }

        /// <summary>
        /// Validate license usage.
        /// </summary>        
        public string ValidateUsageLicense(string usageType, string usageCode, double amount, string tenantId)
        {
            Guard.NullOrEmpty("usageCode", usageCode);
            Guard.NullOrEmpty("tenantId", tenantId);
            // The result is the UsageStatus name returned as a string.
            if (!UsageValidationHelper.ValidateUsage(amount, usageCode, tenantId))
            {
                return UsageStatus.Fail.ToString();
            }
            else
            {
                return UsageStatus.Ok.ToString();
            }
        }

        /// <summary>
        /// Gets the utilization status, checking the available usage in bulk
        /// </summary>
        public UsageStatus GetUsageStatus(string usageCode, string tenantId)
        {
            Guard.NullOrEmpty("usageCode", usageCode);
            Guard.NullOrEmpty("tenantId", tenantId);

            // Same check as ValidateUsageLicense with an amount of 0, returned as the enum value.
            if (!UsageValidationHelper.ValidateUsage(0, usageCode, tenantId))
                return UsageStatus.Fail;
            return UsageStatus.Ok;
        }

        #region Private Methods
        /// <summary>
        /// Inserts the package's service, module, feature and usage rows under
        /// licensePackageDetails.PackageId, in a scope that joins the caller's transaction. Any
        /// empty code or failed insert throws and rolls everything back.
        /// </summary>
        private static void CreatePackageDetails(PackageDetails licensePackageDetails)
        {
            Guard.NullOrEmpty("licensePackageDetails", licensePackageDetails.PackageId, true);

            TransactionOptions transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
            TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
            ILicenseDAL licenseDAL = DALImplementationFactory.Resolve<ILicenseDAL>();
            // The tenant's all-package cache is evicted before writing and outside the scope, so
            // it stays cleared even when the writes roll back.
            LicenseCacheService.RemoveAllPackageDetailsFromCache(licensePackageDetails.TenantId);

            using (scope)
            {
                // Create Services details for the given package.
                if (licensePackageDetails.PackageServiceDetails != null && licensePackageDetails.PackageServiceDetails.Count > 0)
                {
                    foreach (PackageService packageService in licensePackageDetails.PackageServiceDetails.Values.ToList<PackageService>())
                    {
                        // Services, modules and features are copied into new objects that hold
                        // only the code, the package id and the two flags.
                        PackageService newPackageService = new PackageService();
                        if (string.IsNullOrEmpty(packageService.ServiceCode))
                            throw new ArgumentNullException("licensePackageDetails", "Service Code is Null or Empty.");
                        newPackageService.ServiceCode = packageService.ServiceCode;
                        newPackageService.PackageId = licensePackageDetails.PackageId;
                        newPackageService.IsAssignable = packageService.IsAssignable;
                        newPackageService.IsPossessed = packageService.IsPossessed;
                        newPackageService.PackageServiceId = licenseDAL.InsertServiceForPackage(newPackageService);

                        if (string.IsNullOrEmpty(newPackageService.PackageServiceId))
                            throw new LicenseException("Service for package is not inserted successfully.");
                    }
                }

                // Create module details for the given package.
                if (licensePackageDetails.PacakageModuleDetails != null && licensePackageDetails.PacakageModuleDetails.Count > 0)
                {
                    foreach (PackageModule packageModule in licensePackageDetails.PacakageModuleDetails.Values.ToList<PackageModule>())
                    {
                        PackageModule newPackageModule = new PackageModule();
                        if (string.IsNullOrEmpty(packageModule.ModuleCode))
                            throw new ArgumentNullException("licensePackageDetails", "Module Code is Null or Empty.");
                        newPackageModule.ModuleCode = packageModule.ModuleCode;
                        newPackageModule.PackageId = licensePackageDetails.PackageId;
                        newPackageModule.IsAssignable = packageModule.IsAssignable;
                        newPackageModule.IsPossessed = packageModule.IsPossessed;
                        newPackageModule.PackageModuleId = licenseDAL.InsertModuleForPackage(newPackageModule);

                        if (string.IsNullOrEmpty(newPackageModule.PackageModuleId))
                            throw new LicenseException("Module for package is not inserted successfully.");
                    }
                }

                // Create Feature details for the given package.
                if (licensePackageDetails.PacakgeFeatureDetails != null && licensePackageDetails.PacakgeFeatureDetails.Count > 0)
                {
                    foreach (PackageFeature packageFeature in licensePackageDetails.PacakgeFeatureDetails.Values.ToList<PackageFeature>())
                    {
                        PackageFeature newPackageFeature = new PackageFeature();
                        if (string.IsNullOrEmpty(packageFeature.FeatureId))
                            throw new ArgumentNullException("licensePackageDetails", "FeatureId is Null or Empty.");
                        newPackageFeature.FeatureId = packageFeature.FeatureId;
                        newPackageFeature.PackageId = licensePackageDetails.PackageId;
                        newPackageFeature.IsAssignable = packageFeature.IsAssignable;
                        newPackageFeature.IsPossessed = packageFeature.IsPossessed;
                        newPackageFeature.PackageFeatureId = licenseDAL.InsertFeatureForPackage(newPackageFeature);

                        if (string.IsNullOrEmpty(newPackageFeature.PackageFeatureId))
                            throw new LicenseException("Feature for package is not inserted successfully.");
                    }
                }

                // Create Usage details for the given package.
                if (licensePackageDetails.PackageUsageDetails != null && licensePackageDetails.PackageUsageDetails.Count > 0)
                {
                    foreach (PackageUsage packageUsage in licensePackageDetails.PackageUsageDetails.Values.ToList<PackageUsage>())
                    {
                        PackageUsage newPackageUsage = new PackageUsage();
                        if (string.IsNullOrEmpty(packageUsage.UsageCode))
                            throw new ArgumentNullException("licensePackageDetails", "UsageCode is null or Empty");
                        // Usages are not copied. The caller's usage object itself receives
                        // PackageId and the generated PackageusageId, and all its other fields go
                        // to the DAL.
                        newPackageUsage = packageUsage;
                        newPackageUsage.PackageId = licensePackageDetails.PackageId;
                        newPackageUsage.PackageusageId = licenseDAL.InsertUsageForPackage(newPackageUsage);

                        if (string.IsNullOrEmpty(newPackageUsage.PackageusageId))
                            throw new LicenseException("Usage for package is not created successfully.");
                    }
                }

                scope.Complete();
            }
        }

        /// <summary>
        /// Limits the name to 250 characters and the description to 1000, and requires ExpiryDays
        /// to be 0 or more. A 250-character name passes and 251 throws. ExpiryDays 0 passes, and
        /// InsertTenantLicense then derives no trial.
        /// </summary>
        private static void ValidatePackageSize(PackageDetails licensePackageDetails)
        {
            Guard.Null("licensePackageDetails", licensePackageDetails);
            Guard.NullOrEmpty("licensePackageDetails.PackageName", licensePackageDetails.PackageName, true);
            Guard.NullOrEmpty("licensePackageDetails.TenantId", licensePackageDetails.TenantId, true);

            if (licensePackageDetails.PackageName.Length > 250)
                throw new ArgumentException("Package name exceeds the maximum limit.");
            if (licensePackageDetails.PackageDescription != null && licensePackageDetails.PackageDescription.Length > 1000)
                throw new ArgumentException("Package description exceeds the maximum limit.");
            if (licensePackageDetails.ExpiryDays < 0)
                throw new ArgumentException("Expiry days should be a positive integer.");
        }

        /// <summary>
        /// Normalises the tenant id, checks view access scoped to it, and lists its packages
        /// through the DAL with the fixed package id.
        /// </summary>
        private static Dictionary<string, PackageDetails> GetPackageDetailsList(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            tenantId = Guid.Parse(tenantId).ToString();
            if (!(ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)) as IAccessControlService).CheckTenantAccessWithTenantScope(
                       UserIdentity.UserId, PrivilegeConstants.ViewPackage, tenantId, new PackageDetails().EntityIdentifier,
                       Model.FetchType.View, UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access GetPackageDetails method is denied.");
            }

            try
            {
                return DALImplementationFactory.Resolve<ILicenseDAL>().GetPackageDetails("a8174fd7-808f-4cb1-a3e4-f3013684deee", tenantId);
            }
            catch (DbException dbex)
            {
                throw new LicenseException("Exception while getting the all package details.", dbex);
            }
        }

        /// <summary>
        /// Normalising before the cache lookup lets uppercase and lowercase spellings of one GUID
        /// share a single cache entry. On a miss, the DAL result is added to the cache under the
        /// normalised id.
        /// </summary>
        private static PackageDetails GetPackageDetailByPackageId(string packageId)
        {
            Guard.NullOrEmpty("packageId", packageId);
            packageId = Guid.Parse(packageId).ToString();

            PackageDetails packageDetail = LicenseCacheService.GetPackageDetailsFromCache(packageId);

            if (packageDetail == null)
            {
                try
                {
                    packageDetail = DALImplementationFactory.Resolve<ILicenseDAL>().GetPackageDetailsByPackageId(packageId);

                    LicenseCacheService.AddPackageDetailsToCache(packageId, packageDetail);
                }
                catch (DbException dbex)
                {
                    throw new LicenseException("Exception while getting the all package details.", dbex);
                }
            }

            return packageDetail;
        }
        #endregion
    }
}
