/*
 * Checks each authenticated page request against the tenant's license and payment setup, and
 * redirects to log-off or a billing page when the tenant may not go on. Init hooks
 * PostAuthenticateRequest so the identity is known; the handler returns early for unauthenticated
 * users, URLs HttpModuleHelper rejects, responses already redirecting, paths under /api and paths
 * in SkipUrls. Settings are read once into static fields when the type is first used, not per
 * request.
 */
using NorbeVex.Library;
using NorbeVex.Billing.Model;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using System;
using System.Linq;
using System.Threading;
using System.Web;
using System.Globalization;
using NorbeVex.Billing.ServiceProxies;
using NorbeVex.Library.Helpers;


namespace NorbeVex.View
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Web;

    using NorbeVex.Library;
    using NorbeVex.Library.Helpers;

    public sealed class TenantLicenseValidatorHttpModule : IHttpModule
    {
        /// <summary>
        /// When false, the payment account check further down never runs.
        /// </summary>
        private static bool MandatePaymentDetails = ConfigHelper.MandatePaymentDetails;

        private static string UpgradeSubscriptionUrl = ConfigHelper.UpgradeSubscriptionUrl ?? "/MySettings/ManageSettings";

        private static string UpdatePaymentAccountUrl = ConfigHelper.UpdatePaymentAccountUrl ?? "/Billing/ManagePaymentAccount";
        /// <summary>
        /// A configured comma-separated list replaces the defaults entirely; entries are not
        /// trimmed. The defaults include the default redirect targets of this module, so those
        /// pages are not checked again.
        /// </summary>
        private static string[] SkipUrls = string.IsNullOrEmpty(ConfigHelper.LicenseValidationSkipUrls) ?
            new[]
            {
                "/Billing/ManageCreditCardAccount",
                "/Billing/PayPalPreapproval",
                "/Billing/ApprovePreapproval",
                "/Billing/CancelPreapproval",
                "/Billing/DeletePaymentAccount",
                "/MySettings/ManageSettings",
                "/Billing/ManagePaymentAccount",
                "/Home/SessionTenant",
                "/Home/ResetSessionTenant",
                "/Account/LogOff",
            } : ConfigHelper.LicenseValidationSkipUrls.Split(new[] { ',' });

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += context_PostAuthenticateRequest;
        }

        private void context_PostAuthenticateRequest(object sender, EventArgs e)
        {
            if (Thread.CurrentPrincipal.Identity == null)
            {
                return;
            }
            if (!Thread.CurrentPrincipal.Identity.IsAuthenticated || !HttpModuleHelper.ValidateUrl() ||
                HttpContext.Current.Response.IsRequestBeingRedirected)
            {
                return;
            }

            if (HttpContext.Current.Request.Path.StartsWith("/api", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var requestUrl = HttpContext.Current.Request.Path;
            // Path excludes the query string, so /Account/LogOff?msg=... still matches the
            // /Account/LogOff entry, compared case-insensitively.
            if (SkipUrls.Contains(requestUrl, StringComparer.OrdinalIgnoreCase))
            {
                return;
            }

            try
            {
                var currentResponse = HttpContext.Current.Response;
                var tenantId = UserIdentity.TenantID;
                var tenant = TenantProxy.GetTenantDetailsByTenantId(tenantId, tenantId);
                // An inactive license is used when no current one is returned, so such a tenant
                // still reaches the expiry check below.
                var license = LicenseProxy.GetTenantLicense(tenantId) ?? LicenseProxy.GetInActiveTenantLicense(tenantId);

                // Without tenant or license data the request goes on unchecked.
                if (tenant == null || license == null)
                {
                    return;
                }

                if (license.ValidityEnd.HasValue)
                {
                    if (license.ValidityEnd.Value < DateTime.Now)
                    {
                        var message = $"Your subscription has expired on {license.ValidityEnd.Value}.";
                        // The message is encrypted with the Encrypt extension before URL-encoding,
                        // so it travels as ciphertext in the query string.
                        currentResponse.Redirect(string.Format(CultureInfo.CurrentCulture, "/Account/LogOff?msg={0}",
                                                        HttpUtility.UrlEncode(message.Encrypt())));
                    }
                }

                if (license.TrialEndDate.HasValue)
                {
                    // A trial that has not yet ended skips the payment check entirely, even when
                    // auto-debit is required.
                    if (license.TrialEndDate.Value > DateTime.Now)
                    {
                        return;
                    }
                }

                // Payment details are enforced only when mandated in configuration, auto-debit is
                // on for the tenant and the license names a price plan.
                if (MandatePaymentDetails && tenant.TenantDetails.EnableAutoDebit && !string.IsNullOrEmpty(license.PricePlanId))
                {
                    var paymentAccountSettings = PaymentProxy.GetAccountSetting(Guid.Parse(tenantId));
                    // The account counts as missing when StoreKey does not split on '/' into
                    // exactly two parts: "abc/def" passes, while "abc" or "a/b/c" fail; Status
                    // false fails too. Guid.Parse throws on a tenant id that is not a GUID.
                    if (paymentAccountSettings == null ||
                        string.IsNullOrEmpty(paymentAccountSettings.StoreKey) ||
                        paymentAccountSettings.StoreKey.Split('/').Length != 2 || !paymentAccountSettings.Status)
                    {
                        if (license.TrialEndDate != null)
                        {
                            if (!license.TrialEndDate.HasValue ||
                                license.TrialEndDate.Value >= DateTime.Now)
                            {
                                currentResponse.Redirect(UpdatePaymentAccountUrl);
                            }
                            else
                            {
                                // Past the trial, unpaid invoices decide the outcome: with none
                                // the tenant is logged off as deactivated, with some the user is
                                // sent to update the payment account.
                                var invoiceSearch = new InvoiceSearchCondition
                                {
                                    TenantIds = new[] { Guid.Parse(tenantId) },
                                    InvoiceStatus = InvoiceStatus.UnPaid
                                };
                                var invoices = BillingProxy.SearchInvoices(invoiceSearch);

                                if (invoices == null || invoices.Items == null ||
                                    invoices.Items.Count == 0)
                                {
                                    LogService.Write(
                                        "{0}[{1}] trail was ended on {2}. No payment details provided, so logging off!",
                                        tenant.TenantDetails.TenantName, license.TenantId,
                                        license.TrialEndDate.Value);

                                    var message =
                                        $"Your trial was ended on {license.TrialEndDate.Value}. Since you have not provided payment details your account was deactivated!";

                                    currentResponse.Redirect(string.Format(CultureInfo.CurrentCulture,
                                        "/Account/LogOff?msg={0}",
                                        HttpUtility.UrlEncode(message.Encrypt())));
                                }
                                else
                                {
                                    currentResponse.Redirect(UpdatePaymentAccountUrl);
                                }
                            }
                        }
                        else
                        {
                            // A license with no trial end date goes straight to the payment
                            // account page.
                            currentResponse.Redirect(UpdatePaymentAccountUrl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the proxies or from Guid.Parse are handed to ExceptionService under
                // the name GlobalExceptionLogger.
                ExceptionService.HandleException(ex, "GlobalExceptionLogger");
            }
        }
    }
}
