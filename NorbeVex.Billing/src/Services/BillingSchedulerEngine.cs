/*
 * Runs a timer-driven billing job for tenants. Each timer tick starts a background task that
 * clears caches, registers configuration modules and resets year-to-date invoice meters in the
 * configured month. It then sends trial and subscription lifecycle notifications, creates invoices
 * and retries payments. The three tenant-wide passes share one pattern: fetch a tenant list, split
 * its indexes into ranges of BatchSize with Partitioner, and work through the ranges in parallel,
 * at most MaxParallelThread at a time. Each tenant's failure is caught and logged, so the rest of
 * the list still runs. Settings are read from app settings into static fields on first use, and
 * the timer only starts once Initialize is called.
 */
namespace NorbeVex.Billing.Services
{
    using NorbeVex.EventScheduler.Model;
    using NorbeVex.EventScheduler.ServiceProxies;
    using NorbeVex.Library;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model.LicenseManagement;
    using NorbeVex.Model.TenantManagement;
    using NorbeVex.Notification.Model;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.NotificationManager;
    using NorbeVex.ServiceContracts.LicenseManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using NorbeVex.Notification;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Threading.Tasks;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Billing.Model;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using System.Globalization;
    using NorbeVex.Configuration;
    using System.Timers;
    using System.Diagnostics;
    using NorbeVex.Notification.ServiceProxies;
    using System.IO;

    /// <summary>
    /// Billing scheduler engine
    /// </summary>
    public static class BillingSchedulerEngine
    {
        /// <summary>
        /// Configures the service
        /// </summary>
        private static void Configure()
        {
            // All module, entity and data view registrations must come before
            // CelloConfigurator.Configure(). DoWork runs this on every tick, not once.
            try
            {
                CelloConfigurator.RegisterModule<NotificationModuleConfigurator>();
                CelloConfigurator.RegisterModule<DBCelloModuleConfigurator>();
                CelloConfigurator.RegisterEntity<DBCelloEntityConfigurator>();
                CelloConfigurator.RegisterDataView<DBCelloDataViewConfigurator>();
                CelloConfigurator.RegisterModule<XmlModuleConfigurator>();
                CelloConfigurator.RegisterEntity<XmlEntityConfigurator>();
                CelloConfigurator.RegisterDataView<XmlDataViewConfigurator>();
                CelloConfigurator.Configure();
            }
            catch (Exception exc)
            {
                // Logging is queued with Task.Run and not awaited, then the exception is rethrown.
                // In DoWork that ends the tick's task before the YTD reset, notifications or
                // billing run.
                Task.Run(() => Logger.Debug(exc));
                throw;
            }
        }

        /// <summary>
        /// Processes this instance.
        /// </summary>
        public static void Process()
        {
            try
            {
                // The batch size is passed to the helper as well as being used to partition the
                // result below.
                BillModel[] tenants = BillingSchedulerHelper.GetTenantsToProcess(Setting.BatchSize);
                // A null or empty result ends the pass with nothing done.
                if (tenants != null && tenants.Length != 0)
                {
                    int tenantsCount = tenants.Length;
                    // Partitioner yields [start, end) tuples of BatchSize. With 45 tenants and a
                    // BatchSize of 20, the ranges are (0,20), (20,40) and (40,45).
                    var ranges = Partitioner.Create(0, tenantsCount, Setting.BatchSize);
                    // MaxParallelThread caps how many ranges are worked on at once. The default of
                    // 2 means two batches run side by side.
                    var po = new ParallelOptions()
                    {
                        MaxDegreeOfParallelism = Setting.MaxParallelThread,
                    };

                    Parallel.ForEach(ranges, po, (range) =>
                    {
                        // Only range.Item1 is used. Take(BatchSize) stops at the end of the array,
                        // so the range (40,45) yields just 5 models.
                        foreach (var model in tenants.Skip(range.Item1).Take(Setting.BatchSize))
                        {
                            try
                            {
                                // Set for every model right before the helper call, so it carries
                                // the parent tenant id of the model being processed.
                                TestUserIdentity.ThreadTenantId = model.TenantInfo.TenantDetails.ParentTenantId;
                                BillingSchedulerHelper.ProcessInvoice(model, true);
                            }
                            catch (Exception exc)
                            {
                                // A failure for one tenant is logged, and the loop moves on to the
                                // next model in the range.
                                Task.Run(() => Logger.Debug(exc));
                            }
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                // Catches failures from fetching tenants or from Parallel.ForEach itself. Because
                // nothing is rethrown, DoWork still goes on to RetryPayments.
                Task.Run(() => Logger.Debug(exc));
            }
        }


        /// <summary>
        /// Retries the payments.
        /// </summary>
        public static void RetryPayments()
        {
            try
            {
                // Uses the billable tenant list rather than the list Process uses. It is
                // partitioned and processed the same way.
                BillModel[] billableTenantsModel = BillingSchedulerHelper.GetBillableTenants();

                if (billableTenantsModel != null && billableTenantsModel.Length != 0)
                {
                    int tenantsCount = billableTenantsModel.Length;
                    var ranges = Partitioner.Create(0, tenantsCount, Setting.BatchSize);
                    var po = new ParallelOptions()
                    {
                        MaxDegreeOfParallelism = Setting.MaxParallelThread
                    };

                    Parallel.ForEach(ranges, po, (range) =>
                    {
                        foreach (var model in billableTenantsModel.Skip(range.Item1).Take(Setting.BatchSize))
                        {
                            try
                            {
                                // TenantCode must parse as a Guid. A malformed code throws
                                // FormatException, which the catch below logs, skipping only this
                                // tenant.
                                Guid billableTenantId = Guid.Parse(model.TenantInfo.TenantDetails.TenantCode);

                                TestUserIdentity.ThreadTenantId = model.TenantInfo.TenantDetails.ParentTenantId;

                                // The retry limits come from settings: by default 3 retries and an
                                // interval of 2 days, both handed to the helper.
                                BillingSchedulerHelper.RetryPayment(billableTenantId, Setting.MaxPaymentRetry, Setting.RetryIntervalInDays);
                            }
                            catch (Exception exc)
                            {
                                Task.Run(() => Logger.Debug(exc));
                            }
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                // Failures outside the per-tenant loop end this pass; they are logged and not
                // rethrown.
                Task.Run(() => Logger.Debug(exc));
            }
        }

        /// <summary>
        /// Processes the trial and subscription ended notifications.
        /// </summary>
        public static void ProcessTrialAndSubscriptionEndedNotification()
        {
            try
            {
                // The product admin tenant is the root: its approved, active direct children, plus
                // reseller descendants, are checked for trial and subscription dates.
                string parentTenantId = ProductAdminConstants.ProductAdminTenantId;

                // This one tenant service instance is shared by all parallel workers below.
                var tenantService = ServiceLocator.Resolve<ITenantService>();

                // Get base product child tenants
                var childTenants = tenantService.SearchTenantDetails(
                    new TenantDetailsSearchCondition
                    {
                        PageNo = 0,
                        PageSize = 0,
                        ApprovalStatus = new string[] { NorbeVex.Model.TenantManagement.ApprovalStatus.Approved.ToString() },
                        Status = true,
                        ParentTenantId = Guid.Parse(parentTenantId)
                    });

                // Nothing is sent when the search returns null or a zero total count.
                if (childTenants != null && childTenants.TotalCount > 0)
                {
                    // Items is a dictionary keyed by tenant id, and its keys seed the list of ids
                    // to check.
                    var allTenantsIds = childTenants.Items.Select(x => x.Key).ToList();

                    // reseller tenants
                    var resellerTenants = BillingSchedulerHelper.GetResellerChildTenants(childTenants.Items.Select(x => x.Value), new List<string>(), -1, false);
                    // reseller three-tiered child's
                    if (resellerTenants != null && resellerTenants.Count() > 0)
                    {
                        // Reseller descendants are appended by TenantCode. Any id not found in
                        // Items is looked up with its own service call in the loop below.
                        allTenantsIds.AddRange(resellerTenants.Select(x => x.TenantInfo.TenantDetails.TenantCode));
                    }

                    int tenantsCount = allTenantsIds.Count;
                    var ranges = Partitioner.Create(0, tenantsCount, Setting.BatchSize);
                    var po = new ParallelOptions()
                    {
                        MaxDegreeOfParallelism = Setting.MaxParallelThread
                    };

                    Parallel.ForEach(ranges, po, (range) =>
                    {
                        // Same range-and-Take pattern as Process, here over tenant id strings.
                        foreach (var tenantId in allTenantsIds.Skip(range.Item1).Take(Setting.BatchSize))
                        {
                            try
                            {
                                Tenant tenantInfo = null;

                                // Ids present in the search result reuse those details. Any other
                                // id costs one GetTenantDetailsByTenantId call.
                                if (childTenants.Items.ContainsKey(tenantId))
                                {
                                    tenantInfo = childTenants.Items[tenantId];
                                }

                                if (tenantInfo == null)
                                {
                                    tenantInfo = tenantService.GetTenantDetailsByTenantId(tenantId);
                                }

                                // Ids whose details cannot be found are traced and skipped.
                                if (tenantInfo == null)
                                {
                                    Task.Run(() => Logger.Trace("Oops! Tenant Details not found! TenantId: {0}", tenantId));
                                    continue;
                                }

                                // The parent tenant's contact email becomes the CC address. If the
                                // parent lookup returns null, this line throws a
                                // NullReferenceException, which the per-tenant catch logs before
                                // moving on.
                                string ccEmail = tenantService.GetTenantDetailsByTenantId(tenantInfo.TenantDetails.ParentTenantId).ContactDetail?.Email;

                                TestUserIdentity.ThreadTenantId = tenantInfo.TenantDetails.ParentTenantId;
                                // The product admin id, not the tenant's own parent, is passed as
                                // parentTenantId for audits, events and notification lookup.
                                ProcessTenantsForTrialAndSubscriptionEndNotification(parentTenantId, ccEmail, tenantInfo);
                            }
                            catch (Exception exc)
                            {
                                Task.Run(() => Logger.Debug(exc));
                            }
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                Task.Run(() => Logger.Debug(exc));
            }
        }

        /// <summary>
        /// Processes the tenant for trial and subscription end notifications.
        /// </summary>
        private static void ProcessTenantsForTrialAndSubscriptionEndNotification(string parentTenantId, string ccEmail, Tenant tenantInfo)
        {
            string tenantId = tenantInfo.TenantDetails.TenantCode;
            string tenantName = tenantInfo.TenantDetails.TenantName;
            string receiverEmail = tenantInfo.ContactDetail?.Email;

            // Without a receiver address the tenant is skipped entirely, so no events, dunning or
            // license updates happen for it either.
            if (string.IsNullOrEmpty(receiverEmail))
            {
                Task.Run(() => Logger.Trace("Tenant does not have valid contact email address. Tenant: {0} ({1})", tenantName, tenantId));
                return;
            }

            bool save = false;
            var licenseService = ServiceLocator.Resolve<ILicenseService>();
            // The active license is tried first. A null result falls back to the inactive license,
            // so deactivated tenants are still handled.
            TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId);

            // Already Deactivated
            if (tenantLicense == null)
            {
                tenantLicense = licenseService.GetInActiveTenantLicense(tenantId);
            }

            if (tenantLicense == null)
            {
                Task.Run(() => Logger.Trace("Invalid tenant license! Tenant: {0} ({1})", tenantName, tenantId));
                return;
            }

            // The tenant, its license and the scheduler settings are passed as object placeholders
            // to every notification sent below.
            var notificationPlaceHolder = new object[] { tenantInfo, tenantLicense, Setting };

            // Pre-trial end (some days before trial ends)
            if (tenantLicense.TrialEndDate.HasValue && tenantLicense.TrialEndDate.Value.Date.AddDays(-Setting.PreTrialEndNotificationDays) == DateTime.Today)
            {
                // Reached only when today's date is exactly PreTrialEndNotificationDays before the
                // trial end date; with the default 3, a trial ending on the 20th matches on the
                // 17th. The four cases form an else-if chain, so at most one acts per run. A later
                // tick that day skips sending if an audit entry exists for this name, parent
                // tenant and license code.
                if (!CheckNotificationAudit(Setting.PreTrialEndNotificationName, parentTenantId, tenantLicense.TenantLicenseCode))
                {
                    Notify(tenantLicense.TenantLicenseCode, Setting.PreTrialEndNotificationName, parentTenantId, tenantName, receiverEmail, ccEmail, notificationPlaceHolder);
                }
            }
            // Trial ended
            else if (tenantLicense.TrialEndDate.HasValue && tenantLicense.TrialEndDate.Value < DateTime.Now)
            {
                // This branch is taken whenever TrialEndDate is in the past, so for such licenses
                // the two subscription branches below are never reached. The fixed event id is
                // raised only if no event audit exists for it with this license code as context.
                if (!CheckEventAudit("ab9980ea-36a6-e111-98c8-000000000000", parentTenantId, tenantLicense.TenantLicenseCode))
                {
                    RaiseEvent("ab9980ea-36a6-e111-98c8-000000000000", parentTenantId, tenantInfo, tenantLicense);
                }

                // Do dunning
                save = save || DoTrialEndDunning(tenantInfo, tenantLicense);

                // Checking trial end date is equal to license expiry
                if (tenantLicense.ValidityEnd.HasValue && tenantLicense.TrialEndDate.Value != tenantLicense.ValidityEnd.Value
                    && !CheckNotificationAudit(Setting.TrialEndNotificationName, parentTenantId, tenantLicense.TenantLicenseCode)
                    && !save)
                {
                    // Sent only if ValidityEnd differs from TrialEndDate, no audit entry exists
                    // and dunning did not act. After dunning, ValidityEnd equals TrialEndDate in
                    // memory, so the first condition fails as well.
                    Notify(tenantLicense.TenantLicenseCode, Setting.TrialEndNotificationName, parentTenantId, tenantName, receiverEmail, ccEmail, notificationPlaceHolder);
                }
            }

            // Pre-Subscription end (some days before subscription ends)
            else if (tenantLicense.ValidityEnd.HasValue && tenantLicense.ValidityEnd.Value.Date.AddDays(-Setting.PreSubscriptionEndNotificationDays) == DateTime.Today)
            {
                // Same date-equality test as the pre-trial case, using
                // PreSubscriptionEndNotificationDays (default 7) before ValidityEnd.
                if (!CheckNotificationAudit(Setting.PreSubscriptionEndNotificationName, parentTenantId, tenantLicense.TenantLicenseCode))
                {
                    Notify(tenantLicense.TenantLicenseCode, Setting.PreSubscriptionEndNotificationName, parentTenantId, tenantName, receiverEmail, ccEmail, notificationPlaceHolder);
                }
            }
            // Subscription ended
            else if (tenantLicense.ValidityEnd.HasValue && tenantLicense.ValidityEnd.Value < DateTime.Now && !CheckNotificationAudit(Setting.SubscriptionEndNotificationName, parentTenantId, tenantLicense.TenantLicenseCode))
            {
                // The audit check is part of the else-if condition, so an audited license leaves
                // the chain with nothing done. Otherwise the notification is sent and then the
                // second fixed event id is raised, which has no event audit check of its own.
                Notify(tenantLicense.TenantLicenseCode, Setting.SubscriptionEndNotificationName, parentTenantId, tenantName, receiverEmail, ccEmail, notificationPlaceHolder);
                RaiseEvent("bc9980eb-36a6-e111-98c8-000000000000", parentTenantId, tenantInfo, tenantLicense);
            }
        }

        /// <summary>
        /// Does the trial end dunning.
        /// </summary>
        /// <param name="tenantInfo">The tenant information.</param>
        /// <param name="license">The license.</param>
        private static bool DoTrialEndDunning(Tenant tenantInfo, TenantLicense license)
        {
            // Returns true only after it has shortened the license. That needs validity not yet
            // past, auto-debit enabled, no usable payment account and no paid invoice.
            var dunning = false;

            // An already expired license, or a tenant without auto-debit, is left untouched and
            // reported as no dunning.
            if (license.ValidityEnd.HasValue && license.ValidityEnd.Value < DateTime.Now)
            {
                // License already expired - skipping dunning!
                return false;
            }

            // Check payment setup status
            if (!tenantInfo.TenantDetails.EnableAutoDebit)
            {
                // Not autodebit setup - skipping dunning!
                return false;
            }

            // A TenantCode that is not a Guid throws FormatException, which reaches the caller's
            // per-tenant catch.
            Guid tenantGuid = Guid.Parse(tenantInfo.TenantDetails.TenantCode);

            // The payment account setting decides whether the tenant can be charged.
            var account = ServiceLocator.Resolve<IPaymentService>().GetAccountSetting(tenantGuid);

            // The account is treated as unusable if it is missing, inactive, or its StoreKey is
            // empty or does not split on '/' into exactly two parts. For example, 'x/y' passes,
            // while 'x' and 'x/y/z' do not.
            if (account == null || string.IsNullOrEmpty(account.StoreKey) || account.StoreKey.Split('/').Length != 2 || !account.Status)
            {
                var billingService = ServiceLocator.Resolve<IBillingService>();

                // A single paid invoice for this tenant is enough to keep the license as it is.
                var invoice = billingService.SearchInvoices(new InvoiceSearchCondition
                {
                    TenantIds = new Guid[] { tenantGuid },
                    InvoiceStatus = InvoiceStatus.Paid
                });

                // A null result, null Items or an empty list all count as having no paid invoice.
                if (invoice == null || invoice.Items == null || invoice.Items.Count == 0)
                {
                    // FORCE: mark trial as expired
                    license.ValidityEnd = license.TrialEndDate.Value; 
                    // TrialEndDate has a value here, because the caller only reaches this method
                    // in the trial-ended branch. The license object is changed in memory as well
                    // as saved, and the caller's next condition reads it. On later runs
                    // ValidityEnd is in the past, so this method returns early.
                    ServiceLocator.Resolve<ILicenseService>().UpdateTenantLicense(license);

                    dunning = true;
                }
                else
                {
                    // Tenants without a payment account but with payment history keep their
                    // license; only a trace is written.
                    Task.Run(() => Logger.Trace("{0} does not have payment account, but atleast have one paid invoice so not deactivating him!", tenantInfo.TenantDetails.TenantName));
                }
            }

            return dunning;
        }

        /// <summary>
        /// Raise event for tenant
        /// </summary>
        /// <param name="eventId">Event ID</param>
        /// <param name="parentTenantId">Parent Tenant ID</param>
        /// <param name="tenant">Tenant Object</param>
        /// <param name="tenantLicense">Tenant License</param>
        public static void RaiseEvent(string eventId, string parentTenantId, Tenant tenant, TenantLicense tenantLicense)
        {
            // Registers one event with the tenant as subject and the license as context, each sent
            // as id plus serialized XML, and with UserIdentity.UserId as the user. Registration
            // failures are logged and swallowed, so the caller carries on with dunning or
            // notification either way.
            try
            {
                // Register and raise
                EventRegisterProxy.RegisterEvent(new EventScheduler.EventPublishingEngine.Event()
                {
                    EventId = eventId,
                    TenantId = parentTenantId,
                    UserId = UserIdentity.UserId,
                    SubjectId = tenant.TenantDetails.TenantCode,
                    SubjectType = "Tenant",
                    SubjectXmlValue = tenant.SerializeToXml(),
                    ContextId = tenantLicense.TenantLicenseCode,
                    ContextType = "TenantLicense",
                    ContextXmlValue = tenantLicense.SerializeToXml()
                });
            }
            catch (Exception exc)
            {
                Task.Run(() => Logger.Debug(exc));
            }
        }

        /// <summary>
        /// Checks the notification audit.
        /// </summary>
        /// <param name="notificationName">Name of the notification.</param>
        /// <param name="parentTenantId">The parent tenant identifier.</param>
        /// <param name="trackId">The track identifier.</param>
        /// <returns>True if result exists, otherwise false</returns>
        private static bool CheckNotificationAudit(string notificationName, string parentTenantId, string trackId)
        {
            // Looks for an audit entry with the same parent tenant, notification name and track
            // id. Callers pass the license code as track id, so the check is per license rather
            // than per tenant.
            var result = NotificationAuditProxy.SearchNotificationAuditDetails(new NotificationAuditSearchCondition
            {
                TenantId = parentTenantId,
                NotificationName = notificationName,
                TrackId = trackId,
                SetTotalCount = true
            });

            // A null result is read as having no entry, so the notification will be sent.
            return result != null && result.TotalCount > 0;
        }


        /// <summary>
        /// Checks the event audit.
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <param name="parentTenantId">The parent tenant identifier.</param>
        /// <param name="contextId">TenantLicense Id</param>
        /// <returns>True if result exists, otherwise false</returns>
        private static bool CheckEventAudit(string eventId, string parentTenantId, string contextId)
        {
            // Same test for events, keyed by event id, parent tenant and the license code as
            // context id.
            var result = EventAuditServiceProxy.GetEventAuditDetails(new EventAuditSearchCondition
            {
                TenantId = parentTenantId,
                ContextId = contextId,
                EventId = eventId,
                SetTotalCount = true
            });

            return result != null && result.TotalCount > 0;
        }

        /// <summary>
        /// Sends the email notification
        /// </summary>
        /// <param name="trackId">Track Id</param>
        /// <param name="notifyName">Notification Name</param>
        /// <param name="parentTenantId">Parent TenantId</param>
        /// <param name="tenantName">TenantName</param>
        /// <param name="receiverEmail">Recepient Email Address</param>
        /// <param name="ccEmail">Carbon Copy</param>
        /// <param name="placeHolders">Place holders</param>
        private static void Notify(string trackId, string notifyName, string parentTenantId, string tenantName, string receiverEmail, string ccEmail, object[] placeHolders)
        {
            // The notification definition is looked up by name under the parent tenant. Without
            // both content and destination, only a trace is written and nothing is sent.
            var notify = NotificationManagerDetails.GetNotificationDetailsByName(notifyName, parentTenantId);

            if (notify != null && notify.NotificationContent != null && notify.NotificationDestination != null)
            {
                // The content is used as a TextMessageContent, and its placeholder is replaced
                // with one holding the given objects.
                var textMessage = notify.NotificationContent as TextMessageContent;

                textMessage.Placeholder = new NotificationPlaceholder
                {
                    ObjectPlaceholders = placeHolders
                };

                // An empty dictionary is assigned if Keys is null, so the support defaults below
                // have somewhere to go.
                textMessage.Placeholder.Keys = textMessage.Placeholder.Keys ?? new System.Collections.Generic.Dictionary<string, string>();

                // Dictionary.Add throws ArgumentException if one of the default keys is already
                // present.
                IncludeNotificationDefaults(textMessage.Placeholder.Keys);

                // The recipient and CC are set only for an email destination and a non-empty
                // receiver. CC is added only when a CC address exists.
                var dispatch = notify.NotificationDestination as EmailDestination;

                if (dispatch != null && !string.IsNullOrEmpty(receiverEmail))
                {
                    dispatch.TrackId = trackId;
                    dispatch.RecipientAddress = receiverEmail;

                    if (!string.IsNullOrEmpty(ccEmail))
                        dispatch.SecondaryRecipientAddress = new string[] { ccEmail };
                }

                Task.Run(() => Logger.Trace("Sending {0} notification to '{3}' {1}, CC: {2}.", notifyName, dispatch.RecipientAddress, ccEmail, tenantName));

                // Sends using the content and destination objects adjusted above.
                NotificationManagerDetails.ProcessAndSendNotification(notify.NotificationId, parentTenantId, textMessage, dispatch);
            }
            else
            {
                Task.Run(() => Logger.Trace("Notification details not found! Name: {0}, Parent TenantId: {1}", notifyName, parentTenantId));
            }
        }

        /// <summary>
        /// Includes the notification defaults.
        /// </summary>
        private static void IncludeNotificationDefaults(Dictionary<string, string> notificationPlaceHolder)
        {
            // The null branch only reassigns the local parameter. Callers see the added keys only
            // when they pass an existing dictionary, as Notify does.
            if (notificationPlaceHolder == null)
                notificationPlaceHolder = new Dictionary<string, string>();

            // Adds four fixed keys whose values come from the ConfigHelper product support
            // settings.
            notificationPlaceHolder.Add("Skype", ConfigHelper.ProductSupportSkypeName);
            notificationPlaceHolder.Add("Email", ConfigHelper.ProductSupportEmail);
            notificationPlaceHolder.Add("WebSite", ConfigHelper.ProductWebSite);
            notificationPlaceHolder.Add("SignatureName", ConfigHelper.ProductSupportSignatureName);
        }

        /// <summary>
        /// Resets the YTD meter.
        /// </summary>
        private static void ResetYTDMeter()
        {
            // Acts only in the configured YearStartMonth (default 1). On every tick in that month,
            // the audit file decides whether this year's reset is already done. Nothing here
            // catches exceptions, so a failure ends the tick's task in DoWork.
            if (_yearStartMonth == DateTime.Today.Month)
            {
                // The audit file is checked first, so repeated ticks during the month reset only
                // once.
                if (!CheckIfYTDReseted(DateTime.Today.Year))
                {
                    // Reset meter counter
                    var meteringService = ServiceLocator.Resolve<IMeteringService>();

                    // Reset product Admin
                    meteringService.ResetMeterUsage(ProductAdminConstants.ProductAdminTenantId, new[] { BillingConstants.UsageCodes.BillingInvoiceYTD });
                    // The product admin meter is reset and the year recorded before the child
                    // tenants are handled. If the child pass then fails, later ticks find the year
                    // recorded and do not repeat it.
                    Logger.Trace("Resetting BillingInvoiceYTD for product admin");

                    // Mark log file
                    AuditYTDReset(DateTime.Today.Year);

                    // Reset Child's
                    var tenantService = ServiceLocator.Resolve<ITenantService>();

                    // Get base product child tenants
                    var childTenants = tenantService.SearchTenantDetails(new TenantDetailsSearchCondition
                    {
                        PageNo = 0,
                        PageSize = 0,
                        ApprovalStatus = new string[] { NorbeVex.Model.TenantManagement.ApprovalStatus.Approved.ToString() },
                        Status = true,
                        ParentTenantId = Guid.Parse(ProductAdminConstants.ProductAdminTenantId)
                    });

                    // With no children to reset the method returns, and the admin reset and audit
                    // record stay in place.
                    if (childTenants == null || childTenants.Items == null || childTenants.TotalCount == 0)
                    {
                        return;
                    }

                    // Only child tenants whose Types contain the fixed type id are reset. Tenants
                    // with null Types are skipped.
                    foreach (var item in childTenants.Items.Where(x => x.Value.Types != null && x.Value.Types.Any(u => u.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d")).Select(x => x.Value).ToList())
                    {
                        meteringService.ResetMeterUsage(item.TenantDetails.TenantCode, new[] { BillingConstants.UsageCodes.BillingInvoiceYTD });
                        Logger.Trace("Resetting BillingInvoiceYTD for {0}", item.TenantDetails.TenantName);
                    }
                }
            }
        }

        /// <summary>
        /// Audits the YTD reset.
        /// </summary>
        private static void AuditYTDReset(int year)
        {
            try
            {
                // WriteAllLines replaces the whole file, so it holds only the latest reset year.
                // If writing fails, the error is logged, and the next tick finds no record and
                // resets again.
                File.WriteAllLines(_ytdAuditFileName, new[] { year.ToString() });
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
        }

        /// <summary>
        /// Checks if YTD reseted.
        /// </summary>
        private static bool CheckIfYTDReseted(int year)
        {
            try
            {
                // A missing file is created empty and reported as not yet reset. The using block
                // closes the new file before returning.
                if (!File.Exists(_ytdAuditFileName))
                {
                    using (var fs = File.Create(_ytdAuditFileName))
                    {
                        Logger.Trace("YTD Audit log file created {0}", fs.Name);
                        return false;
                    }
                }

                var lines = File.ReadAllLines(_ytdAuditFileName);

                // Every line is parsed as an integer, and the year counts as reset when any line
                // equals it. An empty file yields false.
                return lines != null && lines.Any(x => int.Parse(x) == year);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            // Any failure, such as a non-numeric or blank line, falls through to true, which skips
            // the reset.
            return true;
        }

        /// <summary>
        /// Holds the scheduler timer. Each call to Initialize creates and starts another timer and
        /// stores it here.
        /// </summary>
        private static Timer billingTimer;

        /// <summary>
        /// Timer instance for process the scheduler
        /// </summary>
        /// <param name="log">The event log.</param>
        public static void Initialize(EventLog log)
        {
            // Points the logger at the given event log before anything is traced.
            Logger.Set(log);

            Task.Run(() => Logger.Trace("Initializing NorbeVex Billing Scheduler serivce with process interval of {0} ms", Setting.Interval));

            // Interval is in milliseconds (default 360000). The first tick comes one interval
            // after Start, not immediately, and the default AutoReset of true keeps it repeating.
            billingTimer = new Timer(Setting.Interval);
            billingTimer.Elapsed += new ElapsedEventHandler(_backupProcessInterval_Elapsed);
            billingTimer.Start();
        }

        /// <summary>
        /// Invokes the scheduler task
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _backupProcessInterval_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The handler returns as soon as DoWork has started its task, so a tick that runs
            // longer than the interval overlaps with the next one.
            Task.Run(() => Logger.Trace("Billing Scheduler Timer Event Fired at {0}...", e.SignalTime));
            DoWork();
        }

        /// <summary>
        /// Execute the scheduling method once 
        /// </summary>
        private static void DoWork()
        {
            // LongRunning hints the scheduler to give this work a dedicated thread. The returned
            // task is not observed, so an exception escaping Configure or ResetYTDMeter only ends
            // this tick.
            Task.Factory.StartNew(() =>
            {
                // flush
                CelloCacheManager.Flush();
                // Both caches are cleared before Configure, and again after the notification pass,
                // ahead of billing.
                CacheManager.Flush();

                Configure();

                // Reset YTD meter count for every year
                ResetYTDMeter();

                // Notifications run before billing within the same tick. Process and RetryPayments
                // then run in sequence, each catching its own failures.
                ProcessTrialAndSubscriptionEndedNotification();

                // Flush
                CelloCacheManager.Flush();
                CacheManager.Flush();

                //// ----- BILLING STARTS HERE -------

                // Process invoice
                Process();

                // Retry failed invoices
                RetryPayments();
            }, TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// BillingSchedulerSetting initialize from app settings
        /// </summary>
        private static BillingSchedulerSetting Setting = new BillingSchedulerSetting()
        {
            MaxParallelThread = Convert.ToInt32(ConfigurationManager.AppSettings["MaxParallelThread"] ?? "2", System.Globalization.CultureInfo.InvariantCulture),
            BatchSize = Convert.ToInt32(ConfigurationManager.AppSettings["BatchSize"] ?? "20", CultureInfo.InvariantCulture),
            Interval = Convert.ToDouble(ConfigurationManager.AppSettings["Interval"] ?? "360000", CultureInfo.InvariantCulture), // 6 minutes
            MaxPaymentRetry = Convert.ToInt32(ConfigurationManager.AppSettings["MaxPaymentRetry"] ?? "3", CultureInfo.InvariantCulture),
            RetryIntervalInDays = Convert.ToInt32(ConfigurationManager.AppSettings["RetryIntervalInDays"] ?? "2", CultureInfo.InvariantCulture),
            PreTrialEndNotificationDays = Convert.ToInt32(ConfigurationManager.AppSettings["PreTrialEndNotificationDays"] ?? "3", CultureInfo.InvariantCulture),
            PreSubscriptionEndNotificationDays = Convert.ToInt32(ConfigurationManager.AppSettings["PreSubscriptionEndNotificationDays"] ?? "7", CultureInfo.InvariantCulture),
            PreTrialEndNotificationName = ConfigurationManager.AppSettings["PreTrialEndNotificationName"] ?? "Pre-Trial End Notification",
            TrialEndNotificationName = ConfigurationManager.AppSettings["TrialEndNotificationName"] ?? "Trial Ended Notification",
            PreSubscriptionEndNotificationName = ConfigurationManager.AppSettings["PreSubscriptionEndNotificationName"] ?? "Pre-Subscription End Notification",
            SubscriptionEndNotificationName = ConfigurationManager.AppSettings["SubscriptionEndNotificationName"] ?? "Subscription Ended Notification",
        };

        /// <summary>
        /// Month number 1 to 12 in which the YTD reset runs. A value outside that range never
        /// matches DateTime.Today.Month, and a non-numeric value makes the class's static
        /// initialization throw.
        /// </summary>
        private static int _yearStartMonth = Convert.ToInt32(ConfigurationManager.AppSettings["YearStartMonth"] ?? "1", CultureInfo.InvariantCulture);

        /// <summary>
        /// A relative file name resolves against the process's current working directory.
        /// </summary>
        private static string _ytdAuditFileName = ConfigurationManager.AppSettings["YTDResetAuditFileName"] ?? "YTDResetAudit.db";
    }
}
