/*
 * Handles the billing screens for the tenant whose id the controller reads when it is created.
 * These cover bill day settings, payment gateway API accounts, PayPal preapproval, Authorize.Net
 * card profiles, invoices, payment audits, usage metering and revenue dashboards. Most actions
 * call a service proxy with the shared TenantId, put the results into ViewData or ViewBag, and
 * turn the caught proxy exceptions into ModelState errors logged under one exception policy. Card
 * and PayPal setup both end in CheckAndUpdateTenantStatus, which can activate a waiting prepaid
 * tenant and raise its first invoice. Invoice pages share LoadBill, LoadParentTenantAndLogo and
 * GetChildTenants, and metering rows are written with direct SQL inside transaction scopes.
 */
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceProxies;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.ServiceProxies;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.SettingsManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.Template.ServiceProxies;
using NorbeVex.Utility.PDF;
using NorbeVex.View;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web.Security;

namespace TormeLia.Controllers {

    /// <summary>
    /// MVC controller for the billing pages. Exceptions that escape an action's own catch blocks
    /// are left to the [HandleError] filter rather than ModelState; DeleteMeterLog and the metering
    /// helpers have no catch blocks at all.
    /// </summary>
    [HandleError]
    public class BillingController : CelloController {
        /// <summary>
        /// Exception-handling policy name passed to every ExceptionService.HandleException call in
        /// this controller, so changing it changes how all billing errors are logged.
        /// </summary>
        const string PolicyName = "BillingExceptionLogger";

        /// <summary>
        /// Current tenant id, parsed once per controller instance from the tenant context.
        /// Guid.Parse throws while the controller is being built if that value is not a GUID
        /// string, so no action runs in that case. Most proxy calls and SQL statements below are
        /// scoped by this value.
        /// </summary>
        private Guid TenantId = Guid.Parse(TenantContext.GetTenantId("_Billing"));

        /// <summary>
        /// Shows the dashboard page.
        /// <para>No ViewData returns.</para>
        /// </summary>
        // GET: Billing/
        public ActionResult Index() {
            return View();
        }

        /// <summary>
        /// Page used to manage bill day and cycle mode.
        /// <para>No ViewData returns.</para>
        /// </summary>
        public ActionResult CustomizeBillDay() {
            try {
                // Product admins working inside the product admin tenant edit the global settings,
                // which ManageBillSettings saves with a null TenantId. Every other user sees only
                // the setting tied to their own price plan.
                if (UserIdentity.IsInRole("GR$Product_Admin") && ProductAdminConstants.IsProductAdminTenant) {
                    List<BillingSetting> settingsList = BillingProxy.GetGlobalBillingSettings();
                    ViewData["BillingSettingsList"] = settingsList;
                } else {
                    // A license without a price plan id loads nothing, so the view gets neither
                    // PricePlan nor BillingSetting and must cope with both being absent.
                    TenantLicense license = LicenseProxy.GetTenantLicense(TenantId.ToString());
                    if (!string.IsNullOrEmpty(license.PricePlanId)) {
                        Guid pricePlanId = Guid.Parse(license.PricePlanId);
                        // The price plan is looked up under the parent tenant's identifier rather
                        // than the tenant's own, matching how LoadTenantLicenseAndPricePlan and
                        // CheckAndUpdateTenantStatus fetch plans.
                        Guid parentTenantId = Guid.Parse(TenantRelationProxy.GetParentTenant(TenantId.ToString()).Identifier);
                        PricePlan pricePlan = BillingPlanProxy.GetPricePlan(pricePlanId, parentTenantId);
                        if (pricePlan == null) {
                            ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidPricePlan);
                        } else {
                            ViewData["PricePlan"] = pricePlan;
                            // The setting is chosen by the plan's bill frequency, so tenants on
                            // different frequencies can carry different bill days and cycle modes.
                            BillingSetting setting = BillingProxy.GetBillingSetting(pricePlan.BillFrequency, TenantId);
                            ViewData["BillingSetting"] = setting;
                        }
                    }
                }
            } catch (ArgumentException e) {
                // Each caught failure is logged under the billing policy and shown as a page error
                // instead of an error page. The view still renders with whatever ViewData was set
                // before the throw. The same pattern repeats across the actions below.
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return View();
        }

        /// <summary>
        /// Page used to manage payment account.
        /// <para>ViewData 'TenantInfo' - Tenant details.</para>
        /// <para>ViewData 'PayPalApiAccount' - Payment Api account details.</para>
        /// <para>ViewData 'AuthorizeNetApiAccount' - Payment Api account details.</para>
        /// <para>ViewData 'InvoiceDetails' - Invoice details.</para>
        /// <para>ViewData 'AccountDetails' - Account details.</para>
        /// </summary>
        public ActionResult ManagePaymentAccount() {
            try {
                // A missing tenant ends the action with a 404 before any payment data is read or
                // deleted.
                Tenant tenant = TenantProxy.GetTenantInfo(TenantId.ToString());
                if (tenant == null) {
                    return HttpNotFound();
                }
                // Any is true when at least one of the tenant's types differs from the listed id.
                // A tenant whose every type is that id therefore gets no TenantInfo and none of
                // the parent tenant's PayPal and Authorize.Net API accounts.
                if (tenant.Types != null && tenant.Types.Any(x => x.ID != "a459db23-d2bd-4b7a-a761-deb236499c1a")) {
                    // setup billing only for paying tenants
                    ViewBag.TenantInfo = tenant;
                    Guid parentTenantId = Guid.Parse(tenant.TenantDetails.ParentTenantId);
                    ViewBag.PayPalApiAccount = PaymentProxy.GetApiAccount(parentTenantId, PaymentAccountType.PayPal);
                    ViewBag.AuthorizeNetApiAccount = PaymentProxy.GetApiAccount(parentTenantId, PaymentAccountType.CreditCard);
                }
                // A profileId in the query string marks the return trip from the Authorize.Net
                // hosted form set up in ManageCreditCardAccount, which encrypts it into the return
                // URL. The profile is saved for this tenant and the tenant may be activated. The
                // browser is then sent back to this action without the parameter, so a refresh
                // does not repeat the save.
                if (!string.IsNullOrWhiteSpace(Request.QueryString["profileId"])) {
                    string profileId = Request.QueryString["profileId"].Decrypt();
                    PaymentProxy.SaveAuthorizeNetPaymentProfile(TenantId);
                    this.CheckAndUpdateTenantStatus(tenant);
                    // Redirect, SuppressContent and End stop the response here, so the account
                    // loading below does not run on the return trip.
                    Response.Redirect(Url.Action("ManagePaymentAccount", "Billing"));
                    Response.SuppressContent = true;
                    Response.End();
                }
                PaymentAccount accountDetails = PaymentProxy.GetAccountDetails(TenantId);
                // A stored card account is kept only if it has card info and a StoreKey of exactly
                // two slash-separated parts. For example, "abc/123" splits into two parts and
                // stays, while "abc" splits into one and the account is deleted and hidden from
                // the view. ManageCreditCardAccount uses the same two-part test to decide that an
                // account already exists.
                if (accountDetails != null && accountDetails is CreditCardAccount) {
                    CreditCardAccount cardAccount = accountDetails as CreditCardAccount;
                    if (cardAccount == null || cardAccount.CreditCardInfo == null || string.IsNullOrEmpty(cardAccount.StoreKey) || cardAccount.StoreKey.Split('/').Length != 2) {
                        // delete permanently
                        PaymentProxy.DeleteAccount(TenantId);
                        accountDetails = null;
                    }
                }
                ViewBag.AccountDetails = accountDetails;
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (TenantException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (TenantActivationException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            return View();
        }
        /// <summary>
        /// Checks the and update tenant status.
        /// </summary>
        /// <param name="tenantInfo">The tenant info.</param>
        internal void CheckAndUpdateTenantStatus(Tenant tenantInfo) {
            // on prepaid mode, we need to activate once we setup the child account for paying tenants
            if (tenantInfo.TenantDetails.ApprovalStatus == "WaitingForApproval" && tenantInfo.Types != null && tenantInfo.Types.Any(x =>
                    (x.ID == "1056db3b-a45d-414b-8dff-4c9833a9988e"
                    || x.ID == "88144449-0a44-4da7-950c-d18c937dcf44"
                    || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"))) {
                // Reached only for a tenant still waiting for approval whose types include one of
                // the three listed ids. The callers are ManagePaymentAccount after a card profile
                // is saved and ApprovePreapproval after PayPal approval. The tenant code serves as
                // the tenant id for every call below.
                string tenantId = tenantInfo.TenantDetails.TenantCode;
                TenantLicense license = LicenseProxy.GetTenantLicense(tenantId);
                // A tenant with a trial end date or without a price plan is left waiting; only a
                // license carrying a plan and no trial moves on.
                if (license != null && !string.IsNullOrEmpty(license.PricePlanId) && !license.TrialEndDate.HasValue) {
                    PricePlan pricePlan = BillingPlanProxy.GetPricePlan(Guid.Parse(license.PricePlanId), Guid.Parse(tenantInfo.TenantDetails.ParentTenantId));
                    if (pricePlan != null) {
                        BillingSetting setting = BillingProxy.GetBillingSetting(pricePlan.BillFrequency, Guid.Parse(tenantId));
                        // Only prepaid mode changes anything here; in any other mode this method
                        // neither approves the tenant nor generates an invoice.
                        if (setting.Mode == BillCycleMode.Prepaid) {
                            // Self-registered tenants are activated through their activation key,
                            // which is URL-decoded before use. If no key is stored, nothing is
                            // activated, but the bill day update and first invoice below still
                            // run.
                            if (tenantInfo.TenantDetails.IsSelfRegistered) {
                                // for self registered tenants, activate the tenant and generate the invoice
                                TenantActivationDetails activationDetails = TenantProxy.GetTenantActivationDetails(tenantId);
                                if (activationDetails != null && !string.IsNullOrEmpty(activationDetails.ActivationKey)) {
                                    TenantProxy.ActivateTenant(HttpUtility.UrlDecode(activationDetails.ActivationKey));
                                }
                            } else {
                                // otherwise, just approve the tenant
                                TenantProxy.UpdateApprovalStatus(tenantId, "Approved");
                            }

                            // update bill day, we need to bill the tenant itself
                            if (!ConfigHelper.ApplyGlobalBillSettingForPrepaidMode) {
                                // update the bill day as the current day
                                setting.TenantId = Guid.Parse(tenantId);
                                // Moves the bill cycle to start today while keeping the gap
                                // between start day and charge day. Example: StartDay 1 and
                                // ChargeDay 5, run on the 20th, gives ChargeDay 20 + (5 - 1) = 24
                                // and StartDay 20. ChargeDay has to be computed first because it
                                // reads the old StartDay.
                                setting.ChargeDay = DateTime.Now.Day + (setting.ChargeDay - setting.StartDay);
                                setting.StartDay = DateTime.Now.Day;
                                BillingProxy.UpdateBillingSetting(setting);
                            }
                            // generate the initial invoice
                            Invoice firstInvoice = BillingProxy.GenerateInvoice(Guid.Parse(tenantId));
                            // The invoice just raised is stored in ViewData, so whichever action
                            // called this method hands it to its view as InvoiceDetails.
                            ViewData["InvoiceDetails"] = firstInvoice;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the payment account.
        /// </summary>
        public ActionResult DeletePaymentAccount() {
            try {
                // Deletes the tenant's stored payment account. Messages go to TempData because the
                // action redirects, and ViewData would not survive the redirect.
                PaymentProxy.DeleteAccount(TenantId);
                TempData["Success"] = Resources.BillingResource.s_DeletePaymentAccount;
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                TempData["Error"] = e.Message;
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                TempData["Error"] = e.Message;
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                TempData["Error"] = e.Message;
            }

            return RedirectToAction("ManagePaymentAccount");
        }

        /// <summary>
        /// Loads the frame to the Authorize.net hosted form.
        /// <para>ViewData 'token' - Hosted form token.</para>
        /// </summary>
        public ActionResult ManageCreditCardAccount() {
            try {
                // retrieve and validate the existing credit card account
                CreditCardAccount existingCardAccount = PaymentProxy.GetAccountDetails(TenantId) as CreditCardAccount;
                // A card account whose StoreKey already has the two-part form counts as set up, so
                // the action returns a plain error message instead of a second hosted form.
                // Accounts failing the test are left for ManagePaymentAccount to delete.
                if (existingCardAccount != null && !string.IsNullOrEmpty(existingCardAccount.StoreKey) && existingCardAccount.StoreKey.Split('/').Length == 2) {
                    return Content(Resources.BillingResource.e_CreditCard);
                }
                // get or create an Authorize.Net customer profile
                string profileId = PaymentProxy.CreateAuthorizeNetCustomerProfile(TenantId);
                string encryptTenantId = profileId.Encrypt();
                // set the return URL via Which Authorize.Net calls back our app
                string returnUrl = Url.Action("ManagePaymentAccount", "Billing", new { profileId = encryptTenantId, area = "" }, HttpContext.Request.Url.Scheme);
                // get the token; since the preferred processing action is "Token", Authorize.NET sends us a token in the HTTP 302 redirect URL
                string buttonName = "Return";
                // The return URL is built with the request scheme, which makes it absolute,
                // because the hosted form sends the browser back from another site.
                string token = PaymentProxy.GetAuthorizeNetHostedFormToken(TenantId, returnUrl, buttonName);
                // send the token to the view; a Form object from the Authorize.Net SDK posts this token to the Authorize.Net iFrame
                ViewData["token"] = token;
                // Get API account details
                Tenant tenant = TenantProxy.GetTenantDetailsByTenantId(TenantId.ToString(), TenantId.ToString());
                // API credentials are looked up under the parent tenant, as in
                // ManagePaymentAccount.
                Guid parentTenantId = Guid.Parse(tenant.TenantDetails.ParentTenantId);
                // Mode true selects the live profile-management endpoint for the form action and
                // false selects the test one.
                PaymentApiAccount apiAccount = PaymentProxy.GetApiAccount(parentTenantId, PaymentAccountType.CreditCard);
                // get the iFrame URL of the Authorize.Net hosted form; pick account URL to redirect our web page to after the user enters the Authorize.Net hosted payment form
                ViewData["form_action"] = apiAccount.Mode ? "https://secure.authorize.net/profile/manage" : "https://test.authorize.net/profile/manage";
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (InvalidCreditCardException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (Exception e) {
                // This last catch takes any other exception too, so gateway failures and null
                // results still render the partial with an error message.
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return PartialView();
        }

        /// <summary>
        /// Validates the credit card account.
        /// </summary>
        /// <param name="cardAccount">The card account.</param>
        private void ValidateCreditCardAccount(CreditCardAccount cardAccount) {
            // validate email
            if (string.IsNullOrEmpty(cardAccount.Email) || !cardAccount.Email.ValidateEmailId("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$"))
            {
                // Errors are keyed by the property path the view binds, so each message appears
                // beside its field. Checks do not stop at the first failure, except for the
                // missing-address case below.
                ModelState.AddModelError("CreditCardAccount.Email", Resources.BillingResource.e_EmailAddress);
            }

            CreditCardInfo cardInfo = cardAccount.CreditCardInfo;
            // An empty card number gets only the mandatory error, because the length test requires
            // a value; a present number over 16 characters gets the digit-count error.
            if (string.IsNullOrEmpty(cardInfo.CardNumber)) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.CardNumber", Resources.BillingResource.e_CardNumber);
            }
            if (!string.IsNullOrEmpty(cardInfo.CardNumber) && cardInfo.CardNumber.Length > 16) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.CardNumber", Resources.BillingResource.e_CardDigit);
            }

            // CCV follows the same pair of checks, with a four-character limit.
            if (string.IsNullOrEmpty(cardInfo.CCV)) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.CCV", Resources.BillingResource.e_CCVMandatory);
            }
            if (!string.IsNullOrEmpty(cardInfo.CCV) && cardInfo.CCV.Length > 4) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.CCV", Resources.BillingResource.e_CCVDigit);
            }

            // Without an address the remaining checks would dereference null, so the method stops
            // after recording that error.
            if (cardInfo.Address == null) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address", Resources.BillingResource.e_AddressMandatory);
                return;
            }
            if (string.IsNullOrEmpty(cardInfo.Address.First)) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address.First", Resources.BillingResource.e_FirstName);
            }
            if (string.IsNullOrEmpty(cardInfo.Address.Last)) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address.Last", Resources.BillingResource.e_LastName);
            }
            if (string.IsNullOrEmpty(cardInfo.Address.Street)) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address.Street", Resources.BillingResource.e_Street);
            }
            if (!string.IsNullOrEmpty(cardInfo.Address.Street) && cardInfo.Address.Street.Length > 255) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address.Street", Resources.BillingResource.e_StreetLength);
            }
            if (string.IsNullOrEmpty(cardInfo.Address.Zip)) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address.Zip", Resources.BillingResource.e_Zip);
            }
            // Zip must be exactly five characters when given; for example, both "1234" and
            // "123456" fail.
            if (!string.IsNullOrEmpty(cardInfo.Address.Zip) && cardInfo.Address.Zip.Length != 5) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address.Zip", Resources.BillingResource.e_ZipLength);
            }
            // Phone is optional: only a non-empty value is matched against the pattern.
            if (!string.IsNullOrEmpty(cardInfo.Address.Phone) && !cardInfo.Address.Phone.ValidatePhoneNumber("\\+(9[976]\\d|8[987530]\\d|6[987]\\d|5[90]\\d|42\\d|3[875]\\d|2[98654321]\\d|9[8543210]|8[6421]|6[6543210]|5[87654321]|4[987654310]|3[9643210]|2[70]|7|1)\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*(\\d{1,2})$")) {
                ModelState.AddModelError("CreditCardAccount.CreditCardInfo.Address.Phone", Resources.BillingResource.e_PhoneNumber);
            }
        }

        /// <summary>
        /// Send request to paypal for approve payment.
        /// <para>ViewData 'AccountDetails' - Payment Account.</para>
        /// <para>ViewData 'PreapprovalResponse' - Preapproval response data.</para>
        /// </summary>
        /// <param name="email">Email address.</param>
        public PartialViewResult PayPalPreapproval(string email) {
            try {
                // The current PayPal account goes to the view in every outcome, including errors.
                // It is null when none is stored or when the stored account is not a PayPal
                // account.
                PayPalAccount accountDetails = PaymentProxy.GetAccountDetails(TenantId) as PayPalAccount;
                ViewBag.AccountDetails = accountDetails;
                if (string.IsNullOrEmpty(email) || !email.ValidateEmailId("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$")) {
                    ModelState.AddModelError("Error", Resources.BillingResource.e_Email);
                }
                // The email result is captured first, so the preapproval check below can add its
                // own error and also veto the request.
                bool isValid = ModelState.IsValid;
                // If the Account is already setup within the Validity.
                if (accountDetails != null && accountDetails.PreapprovalDetails != null && (accountDetails.PreapprovalDetails.Approved.HasValue && accountDetails.PreapprovalDetails.Approved.Value)) {

                    // && binds tighter than ||, so the block fires when an approved preapproval
                    // has no ending date, or has one that is now or later. An expired preapproval
                    // lets a new request through.
                    if (string.IsNullOrEmpty(accountDetails.PreapprovalDetails.EndingDate) || !string.IsNullOrEmpty(accountDetails.PreapprovalDetails.EndingDate) && Convert.ToDateTime(accountDetails.PreapprovalDetails.EndingDate) >= DateTime.Now) {
                        isValid = false;
                        ModelState.AddModelError("Error", Resources.BillingResource.e_PreapprovalKey);
                    }
                }

                if (isValid) {
                    // PayPal returns the payer to ApprovePreapproval or CancelPreapproval. Both
                    // URLs carry this tenant's id, which those actions compare against TenantId.
                    // The currency comes from configuration.
                    PreapprovalResponse preapprovalResponse = PaymentProxy.CreatePreapprovalRequest(new PreapprovalRequest {
                        TenantId = TenantId,
                        Email = email,
                        CurrencyCode = ConfigHelper.BillingCurrency,
                        CancelUrl = Url.Action("CancelPreapproval", "Billing", new { tenantId = TenantId }, Request.Url.Scheme),
                        ReturnUrl = Url.Action("ApprovePreapproval", "Billing", new { tenantId = TenantId }, Request.Url.Scheme)
                    });
                    ViewBag.PreapprovalResponse = preapprovalResponse;
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            return PartialView();
        }

        /// <summary>
        /// Approve the preapproval details.
        /// <para>ViewData 'Success' - Preapproval success message.</para>
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        public ActionResult ApprovePreapproval(string tenantId) {
            try {
                // The tenantId in the callback URL must match the current tenant, compared without
                // case, so a callback opened under another tenant's session is rejected as an
                // invalid request.
                if (!string.IsNullOrEmpty(tenantId) && tenantId.Equals(TenantId.ToString(), StringComparison.OrdinalIgnoreCase)) {
                    Tenant tenant = TenantProxy.GetTenantInfo(tenantId);
                    if (tenant == null) return HttpNotFound();
                    PayPalAccount accountDetails = PaymentProxy.GetAccountDetails(TenantId) as PayPalAccount;
                    ViewBag.AccountDetails = accountDetails;
                    if (accountDetails != null && accountDetails.PreapprovalDetails != null) {
                        // Status marks whether the account is active. An active, approved account
                        // gives an error. An approved but inactive one is switched on, saved and
                        // passed to CheckAndUpdateTenantStatus. An unapproved preapproval matches
                        // neither branch, and the view gets no message.
                        if (accountDetails.Status && (accountDetails.PreapprovalDetails.Approved.HasValue && accountDetails.PreapprovalDetails.Approved.Value)) {
                            ModelState.AddModelError("Error", Resources.BillingResource.e_ActivatePaypal);
                        } else if (!accountDetails.Status && (accountDetails.PreapprovalDetails.Approved.HasValue && accountDetails.PreapprovalDetails.Approved.Value)) {
                            accountDetails.Status = true;
                            PaymentProxy.UpdateAccount(accountDetails);
                            ViewBag.Success = true;
                            CheckAndUpdateTenantStatus(tenant);
                        }
                    } else {
                        ModelState.AddModelError("Error", Resources.BillingResource.e_SetupPaypal);
                    }
                } else {
                    ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidRequest);
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            return View();
        }


        /// <summary>
        /// Cancel the existing preapproval.
        /// <para>ViewData 'Success' - Preapproval success message.</para>
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        public ActionResult CancelPreapproval(string tenantId) {
            try {
                if (string.IsNullOrEmpty(tenantId) || !tenantId.Equals(TenantId.ToString(), StringComparison.OrdinalIgnoreCase)) {
                    ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidRequest);
                } else {
                    PayPalAccount accountDetails = PaymentProxy.GetAccountDetails(TenantId) as PayPalAccount;
                    ViewBag.AccountDetails = accountDetails;
                    if (accountDetails != null && accountDetails.PreapprovalDetails != null) {
                        // An active, approved account cannot be cancelled from here. Any other
                        // state, including approved but inactive, is deleted outright.
                        if (accountDetails.Status && (accountDetails.PreapprovalDetails.Approved.HasValue && accountDetails.PreapprovalDetails.Approved.Value)) {
                            ModelState.AddModelError("Error", Resources.BillingResource.e_AlreadyPaypalActivate);
                        } else {
                            PaymentProxy.DeleteAccount(TenantId);
                            ViewBag.Success = true;
                        }
                    } else {
                        ModelState.AddModelError("Error", Resources.BillingResource.e_HaveNotSetupPayPal);
                    }
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            return View();
        }

        /// <summary>
        /// Get and create or update the payment gateway api account's details.
        /// <para>POST: Method type post with form data gets new api accounts.</para>
        /// <para>ViewData payPalAccount - Paypal api account details.</para>
        /// <para>ViewData creditCardAccount - Authorize.net api account details.</para>
        /// </summary>
        public ActionResult ManagePaymentApiAccount() {
            try {
                //New api account creation.
                if (Request.HttpMethod == "POST") {
                    // SaveApiAccount puts the posted account into ViewBag. The null checks below
                    // therefore keep the submitted values and errors on screen instead of
                    // reloading the stored account of that type.
                    this.SaveApiAccount();
                }
                //Return the existing api accounts.
                if (ViewBag.payPalAccount == null) {
                    // These API accounts are the current tenant's own, unlike
                    // ManagePaymentAccount, which reads the parent tenant's accounts.
                    ViewBag.payPalAccount = PaymentProxy.GetApiAccount(TenantId, PaymentAccountType.PayPal);
                }
                if (ViewBag.creditCardAccount == null) {
                    ViewBag.creditCardAccount = PaymentProxy.GetApiAccount(TenantId, PaymentAccountType.CreditCard);
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            return View();
        }

        /// <summary>Save the payment gateway api account details.</summary>
        private void SaveApiAccount() {
            // Binding
            PaymentApiAccount apiAccount = new PaymentApiAccount();
            // The prefix names the form section. TryUpdateModel binds fields named prefix.Field,
            // and the same prefix keys the errors below. A prefix other than "PayPal" or
            // "CreditCard" still binds and can still save, but it is not echoed to either ViewBag
            // slot.
            string prefix = Request["prefix"];
            TryUpdateModel(apiAccount, prefix);
            // TenantId is set after binding, so a posted TenantId cannot replace the current
            // tenant.
            apiAccount.TenantId = TenantId;
            if (prefix == "PayPal") {
                ViewBag.payPalAccount = apiAccount;
            } else if (prefix == "CreditCard") {
                ViewBag.creditCardAccount = apiAccount;
            }

            // validate - email, username, password (signature and appid for paypal)
            if (string.IsNullOrEmpty(apiAccount.Email)) {
                ModelState.AddModelError(prefix + ".Email", Resources.BillingResource.e_EmailMandatory);
            } else if (!apiAccount.Email.ValidateEmailId("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$")) {
                ModelState.AddModelError(prefix + ".Email", Resources.BillingResource.e_Email);
            }
            if (string.IsNullOrEmpty(apiAccount.UserName)) {
                ModelState.AddModelError(prefix + ".UserName", Resources.BillingResource.e_UserName);
            }
            if (string.IsNullOrEmpty(apiAccount.Password)) {
                ModelState.AddModelError(prefix + ".Password", Resources.BillingResource.e_Password);
            }
            // Signature and AppId are required only when the bound AccountType is PayPal; the
            // prefix plays no part in this test.
            if (apiAccount.AccountType == PaymentAccountType.PayPal) {
                if (string.IsNullOrEmpty(apiAccount.Signature)) {
                    ModelState.AddModelError(prefix + ".Signature", Resources.BillingResource.e_Signature);
                }
                if (string.IsNullOrEmpty(apiAccount.AppId)) {
                    ModelState.AddModelError(prefix + ".AppId", Resources.BillingResource.e_ApplicationId);
                }
            }

            if (ModelState.IsValid) {
                try {
                    // An empty Id means no account exists yet, so one is created; otherwise the
                    // posted Id picks the account to update. The success text starts with the
                    // account type name.
                    if (apiAccount.Id == Guid.Empty) {
                        PaymentProxy.CreateApiAccount(apiAccount);
                        ViewBag.Success = apiAccount.AccountType.ToString() + Resources.BillingResource.s_APIAccount;
                    } else {
                        PaymentProxy.UpdateApiAccount(apiAccount);
                        ViewBag.Success = apiAccount.AccountType.ToString() + Resources.BillingResource.s_UpdateAPIAccount;
                    }
                } catch (ArgumentException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (UnauthorizedAccessException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (InvalidPaymentAPIAccountException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (BillingException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                }
            }
        }

        /// <summary>Gets the payment audits with pagination option.</summary>
        /// <param name="condition">FromDate and Todate.</param>
        /// <param name="pageSize">pageSize.</param>
        /// <param name="page">page.</param>
        public ActionResult ManageChildPaymentAudits(PaymentAuditSearchCondition condition, int pageSize = 10, int page = 1) {
            // Child audits show a tenant id column and a list of the visible child tenants to pick
            // from.
            ViewData["ShowTenantIdColumn"] = true;
            Dictionary<string, TenantDetails> list = GetChildTenants();
            ViewData["TenantList"] = list;
            // Empty GUIDs are dropped from the posted selection, and if nothing remains, all
            // visible child tenants are searched. When no children are visible the array ends up
            // empty, and PaymentAudits falls back to the current tenant alone.
            if (condition.TenantIds != null) {
                var tenantIds = condition.TenantIds.ToList();
                tenantIds.RemoveAll(x => x == Guid.Empty);
                condition.TenantIds = tenantIds.ToArray();
            }

            if (condition.TenantIds == null || condition.TenantIds.Length == 0) {
                condition.TenantIds = list.Keys.Select(x => Guid.Parse(x)).ToArray();
            }

            return PaymentAudits(condition, pageSize, page);
        }

        /// <summary>Gets the payment audits with pagination option.</summary>
        /// <param name="condition">FromDate and Todate.</param>
        /// <param name="pageSize">pageSize.</param>
        /// <param name="page">page.</param>
        public ActionResult PaymentAudits(PaymentAuditSearchCondition condition, int pageSize = 10, int page = 1) {
            try {
                // A null condition is replaced so the action also works without a posted form.
                // Empty GUIDs are removed, and an empty selection defaults to the current tenant
                // alone.
                condition = condition ?? new PaymentAuditSearchCondition();
                if (condition.TenantIds != null) {
                    var tenantIds = condition.TenantIds.ToList();
                    tenantIds.RemoveAll(x => x == Guid.Empty);
                    condition.TenantIds = tenantIds.ToArray();
                }
                if (condition.TenantIds == null || condition.TenantIds.Length == 0) {
                    condition.TenantIds = new[] { TenantId };
                }
                // Page number and size come from the action parameters and override any posted in
                // the condition. They default to page 1 with 10 rows.
                condition.PageNo = page;
                condition.PageSize = pageSize;
                ViewBag.PageNumber = condition.PageNo;
                ViewBag.PageSize = condition.PageSize;
                ViewBag.SearchCondition = condition;
                PaymentAuditSearchResult result = PaymentProxy.SearchPaymentAudits(condition);
                // A null result leaves TotalCount and PaymentAudits unset, and the view must cope
                // with that.
                if (result != null) {
                    ViewBag.TotalCount = result.TotalCount;
                    ViewBag.PaymentAudits = result.Items;
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            // Ajax calls get only the grid partial for paging. Full requests always get the
            // PaymentAudits view by name, which lets ManageChildPaymentAudits reuse it.
            if (Request.IsAjaxRequest()) {
                return PartialView("PaymentAuditsGrid");
            } else {
                return View("PaymentAudits");
            }
        }


        /// <summary>
        /// Add or update the Bill settings details of the tenant.
        /// </summary>
        /// <param name="setting">Billing setting details.</param>
        [HttpPost]
        public JsonResult ManageBillSettings(BillingSetting setting) {
            // Checks run in order and return at the first failure. A null setting is rejected,
            // then a charge day outside 1..31 (for example 0 or 32), then a start day outside the
            // same range, all before any proxy call.
            if (setting == null) {
                return Json(new { Error = Resources.BillingResource.e_ValidData });
            } else if (setting.ChargeDay <= 0 || setting.ChargeDay > 31) {
                return Json(new { Error = Resources.BillingResource.e_BillChargeDay });
            } else if (setting.StartDay <= 0 || setting.StartDay > 31) {
                return Json(new { Error = Resources.BillingResource.e_StartDay });
            }
            try {
                // Product admins in the product admin tenant save a global setting with a null
                // TenantId, the one CustomizeBillDay lists for them. Other users always save
                // against their own tenant, whatever TenantId was posted.
                if (UserIdentity.IsInRole("GR$Product_Admin") && ProductAdminConstants.IsProductAdminTenant) {
                    setting.TenantId = null;
                } else {
                    setting.TenantId = TenantId;
                }
                // An empty Id adds a new setting; any other Id updates that setting.
                if (setting.Id == Guid.Empty) {
                    BillingProxy.AddBillingSetting(setting);
                    return Json(new { Success = Resources.BillingResource.s_AddBillSetting });
                } else {
                    BillingProxy.UpdateBillingSetting(setting);
                    return Json(new { Success = Resources.BillingResource.s_UpdateBillSetting });
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                return Json(new { Error = e.Message });
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                return Json(new { Error = e.Message });
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                return Json(new { Error = e.Message });
            }
        }



        /// <summary>Manages the child bills.</summary>
        public ActionResult ManageChildBills() {
            // The invoice is loaded only when the chosen id is a key of the visible child list. An
            // id outside that list, including the current tenant's own id unless it is listed,
            // yields a null invoice.
            Guid tenantId = this.TenantId;
            string viewTenantId = Request["viewTenantId"];
            ViewData["viewTenantId"] = viewTenantId;
            ViewData["viewChildBills"] = true;
            Dictionary<string, TenantDetails> list = null;
            Invoice invoice = null;
            if (!string.IsNullOrEmpty(viewTenantId)) {
                // On a malformed id, TryParse sets tenantId to Guid.Empty and discards the
                // default. No child then matches, and the invoice stays null.
                Guid.TryParse(viewTenantId, out tenantId);
            }

            list = GetChildTenants();
            ViewData["TenantList"] = list;
            if (list != null && list.ContainsKey(tenantId.ToString())) {
                invoice = LoadBill(tenantId);
            }

            // Ajax requests get only the invoice partial, while full requests reuse the MyBills
            // view with the child-bill flags set above.
            if (Request.IsAjaxRequest()) {
                return PartialView("PartialCurrentInvoice", invoice);
            }

            return View("MyBills", invoice);
        }

        /// <summary>Gets the child tenants.</summary>
        private Dictionary<string, TenantDetails> GetChildTenants() {
            // Returns an empty dictionary rather than null when nothing is visible, so callers can
            // read Keys directly.
            Dictionary<string, TenantDetails> list = new Dictionary<string, TenantDetails>();
            Dictionary<string, TenantDetails> immediateChilds = TenantRelationProxy.GetAllImmediateChildTenants(TenantId.ToString());
            if (immediateChilds == null || immediateChilds.Count == 0) return list;
            // Only immediate children whose ApprovalStatus is "Approved" are candidates.
            immediateChilds = immediateChilds.Where(x => x.Value.ApprovalStatus == "Approved").ToDictionary(x => x.Key, y => y.Value);
            // The product admin role sees every approved child. Other users see only the approved
            // children also listed under their View_ChildInvoice privilege, with the entries'
            // values taken from the privilege result.
            if (UserIdentity.IsInRole("GR$Product_Admin")) {
                return immediateChilds;
            }
            var resourceList = AccessControlProxy.GetTenantAccessPrivileges(UserIdentity.UserId, new string[] { "View_ChildInvoice" });
            if (resourceList != null && resourceList.ContainsKey("View_ChildInvoice")) {
                var childs = resourceList["View_ChildInvoice"];
                list = childs.Where(x => immediateChilds.ContainsKey(x.Key)).ToDictionary(x => x.Key, y => y.Value);
            }
            return list;
        }

        /// <summary>Display the tenant bills.</summary>
        public ActionResult MyBills() {
            Guid tenantId = this.TenantId;
            // Always the current tenant's own bill; ManageChildBills is the variant that shows a
            // child's bill.
            Invoice result = LoadBill(tenantId);
            if (Request.IsAjaxRequest()) {
                return PartialView("PartialCurrentInvoice", result);
            }
            return View(result);
        }

        /// <summary>Loads the bill.</summary>
        /// <param name="tenantId">The tenant id.</param>

        private Invoice LoadBill(Guid tenantId) {
            Invoice invoice = null;
            try {
                // The product admin tenant is skipped, so nothing is loaded for it and null is
                // returned.
                if (!tenantId.ToString().Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase)) {
                    var tenantDetails = TenantProxy.GetTenantInfo(tenantId.ToString());
                    ViewData["TenantDetails"] = tenantDetails;
                    if (tenantDetails != null) {
                        // Parent details and logo are loaded only when the tenant exists.
                        // LoadTenantLicenseAndPricePlan runs either way.
                        LoadParentTenantAndLogo(tenantDetails.TenantDetails.ParentTenantId);
                    }
                    var license = LoadTenantLicenseAndPricePlan(tenantId);



                    #region Usage

                    // Bill statistics are requested for this one tenant, overdue or not, and read
                    // back by its id.
                    BillStatisticsSearchCondition billStatisticsSearchCondition = new BillStatisticsSearchCondition();
                    billStatisticsSearchCondition.TenantIds = new Guid[] { tenantId };
                    billStatisticsSearchCondition.OnlyOverdue = false;
                    var billStatistics = BillingProxy.GetBillStatistics(billStatisticsSearchCondition);
                    if (billStatistics != null && billStatistics.ContainsKey(tenantId)) {
                        ViewData["BillStatistics"] = billStatistics[tenantId];
                    }
                    #endregion
                    #region Invoices

                    InvoiceSearchCondition invoiceSearchCondition = new InvoiceSearchCondition();
                    invoiceSearchCondition.TenantIds = new Guid[] { tenantId };
                    var searchResult = BillingProxy.SearchInvoices(invoiceSearchCondition);
                    // The current invoice is removed from the search items by its id, so it is
                    // shown only as CurrentInvoice and not again among the other invoices.
                    invoice = BillingProxy.GetCurrentInvoice(tenantId);
                    if (invoice != null && searchResult != null && searchResult.Items != null) {
                        searchResult.Items.Remove(invoice.Id);
                    }

                    ViewData["CurrentInvoice"] = invoice;
                    ViewData["InvoiceSearchResult"] = searchResult;

                    #endregion
                    // Package details and usage figures are loaded only when there is a current
                    // invoice. The metering period is derived from the license returned by
                    // LoadTenantLicenseAndPricePlan. The tenant's own usage and its children's
                    // usage are read over the same dates.
                    if (invoice != null) {
                        #region Usage statistics
                        PackageDetails packageDetails = LicenseProxy.GetPackageDetailsByPackageId(invoice.PackageId.ToString());
                        ViewData["PackageDetails"] = packageDetails;
                        DateTime fromDate; DateTime toDate; DateTime chargeDate;
                        NorbeVex.View.Extensions.GetStartAndEndDates(license, out fromDate, out toDate, out chargeDate);
                        Dictionary<string, double> usage = MeteringProxy.GetUsageAmount(null, fromDate, toDate, tenantId.ToString());
                        ViewData["UsageAmounts"] = usage;

                        Dictionary<string, Dictionary<string, double>> childUsage = MeteringProxy.GetChildTenantsUsageAmount(null, fromDate, toDate, tenantId.ToString());
                        ViewData["ChildUsageAmounts"] = childUsage;
                        #endregion
                    }
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return invoice;
        }

        /// <summary>Loads the parent tenant and logo.</summary>
        /// <param name="tenantId">The tenant id.</param>
        private void LoadParentTenantAndLogo(string tenantId) {
            // Sets ParentTenant and ParentTenantLogo in ViewData. RenderViewToString copies
            // ViewData, so the PDF template in DownloadInvoice sees these values too. The logo is
            // an empty string when the settings hold no Logo attribute.
            ViewData["ParentTenant"] = TenantProxy.GetTenantDetailsByTenantId(tenantId, tenantId);
            NorbeVex.Model.SettingsManagement.TenantSetting settings = TenantSettingsProxy.GetTenantSettings(tenantId);
            string logo = string.Empty;
            if (settings != null && settings.Setting != null && settings.Setting.Attributes != null && settings.Setting.Attributes.ContainsKey("Logo")) {
                logo = settings.Setting.Attributes["Logo"];
            }
            ViewData["ParentTenantLogo"] = logo;
        }

        /// <summary>Loads the tenant license and price plan.</summary>
        /// <param name="tenantId">The tenant id.</param>
        private TenantLicense LoadTenantLicenseAndPricePlan(Guid tenantId) {
            TenantLicense license = null;
            try {
                // The first history entry is taken as the current license, and an empty or null
                // history leaves license null.
                var licenseHistory = LicenseProxy.GetTenantLicenseHistory(tenantId.ToString());


                if (licenseHistory != null && licenseHistory.Count > 0)
                    license = licenseHistory.First();

                // Three outcomes follow. No price plan marks an imported tenant, and a validity
                // end in the past marks a deactivated tenant. Otherwise the bill cycle mode and
                // charge date are computed.
                if (license != null && string.IsNullOrEmpty(license.PricePlanId)) {
                    // the tenant is imported into the system
                    ViewData["NoBillingPlan"] = true;
                } else if (license.ValidityEnd.HasValue && license.ValidityEnd.Value < DateTime.Now) {
                    ViewData["TenantDeactivated"] = true;
                } else {
                    DateTime validityStart;
                    DateTime validityEnd;
                    DateTime chargeDate;
                    // GetStartAndEndDates returns the cycle mode and fills the period start, end
                    // and charge date from the license.
                    ViewData["BillCycleMode"] = NorbeVex.View.Extensions.GetStartAndEndDates(license, out validityStart, out validityEnd, out chargeDate);
                    // set charge DateTime = 00:00 if it is prepaid
                    if (validityStart == validityEnd)
                        chargeDate = DateTime.MinValue;
                    // When start equals end, the charge date reaches the view as DateTime.MinValue
                    // instead of the computed value.
                    ViewData["chargeDate"] = chargeDate;
                }
                ViewData["TenantLicense"] = license;
                ViewData["LicenseHistory"] = licenseHistory;

                // Each distinct price plan in the history is fetched once under the parent tenant
                // and keyed by plan id. Plans that come back null are skipped.
                if (licenseHistory != null) {
                    var parentTenantId = Guid.Parse(TenantProxy.GetTenantDetailsByTenantId(tenantId.ToString(), TenantId.ToString()).TenantDetails.ParentTenantId);
                    var pricePlans = new Dictionary<Guid, PricePlan>();
                    foreach (var licenseEntry in licenseHistory.Where(x => !string.IsNullOrEmpty(x.PricePlanId))) {
                        if (!pricePlans.ContainsKey(Guid.Parse(licenseEntry.PricePlanId))) {
                            var pricePlan = BillingPlanProxy.GetPricePlan(Guid.Parse(licenseEntry.PricePlanId), parentTenantId);
                            if (pricePlan != null) {
                                pricePlans.Add(pricePlan.Id, pricePlan);
                            }
                        }
                    }
                    ViewData["PricePlans"] = pricePlans;
                }

            } catch (Exception e) {
                // Any failure is logged and shown as a page error, and the license found up to
                // that point is still returned to LoadBill.
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            return license;
        }


        /// <summary>Shows the tenant previous invoices</summary>
        /// <param name="searchCondition">The search condition, use this model while you searching invoices.</param>
        public PartialViewResult PreviousInvoices(InvoiceSearchCondition searchCondition) {
            InvoiceSearchResult result = null;
            try {
                searchCondition = searchCondition ?? new InvoiceSearchCondition();
                // Defaults are the current tenant, page 1 and six rows per page, applied when the
                // posted values are missing or not positive.
                if (searchCondition.TenantIds == null || searchCondition.TenantIds.Length == 0) {
                    searchCondition.TenantIds = new[] { TenantId };
                }
                if (searchCondition.PageNo <= 0) {
                    searchCondition.PageNo = 1;
                }
                if (searchCondition.PageSize <= 0) {
                    searchCondition.PageSize = 6;
                }
                ViewData["SearchCondition"] = searchCondition;
                result = BillingProxy.SearchInvoices(searchCondition);
                ViewData["InvoiceSearchResult"] = result;
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return PartialView();
        }

        /// <summary>Searches the invoices.</summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="page">The page.</param>
        public ActionResult SearchInvoices(InvoiceSearchCondition searchCondition, int pageSize = 10, int page = 1) {
            InvoiceSearchResult result = null;
            List<Guid> tenantIds = new List<Guid>();
            Dictionary<string, TenantDetails> list = null;
            string viewTenantId = Request["viewTenantId"];
            Guid tenantId;
            try {
                list = this.GetChildTenants();
                var tenant = TenantProxy.GetTenantInfo(TenantId.ToString());
                if (list == null) {
                    list = new Dictionary<string, TenantDetails>();
                }
                // A blank or malformed viewTenantId searches every visible child, while a valid
                // one searches that single tenant.
                if (string.IsNullOrWhiteSpace(viewTenantId) || !Guid.TryParse(viewTenantId, out tenantId)) {
                    tenantIds.AddRange(list.Keys.Select(x => Guid.Parse(x)));
                } else {
                    tenantIds.Add(Guid.Parse(viewTenantId));
                }
                searchCondition = searchCondition ?? new InvoiceSearchCondition();
                searchCondition.TenantIds = tenantIds.ToArray();
                searchCondition.PageNo = page;
                searchCondition.PageSize = pageSize;
                ViewData["PageNumber"] = searchCondition.PageNo;
                ViewData["PageSize"] = searchCondition.PageSize;
                ViewData["viewTenantId"] = viewTenantId;
                ViewData["TenantList"] = list;
                ViewData["SearchCondition"] = searchCondition;
                // With no tenant ids there is nothing to search, so the result stays null and the
                // grid receives null items.
                if (tenantIds.Count > 0) {
                    result = BillingProxy.SearchInvoices(searchCondition);
                }
                if (result != null) {
                    ViewData["TotalCount"] = result.TotalCount;
                    ViewData["InvoiceList"] = result.Items;
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            // Runs after the try block, so the notification list reaches the view even when the
            // invoice search failed.
            LoadNotificationAndTemplate();

            if (Request.IsAjaxRequest()) {
                return PartialView("InvoiceSearchGrid", result == null ? null : result.Items);
            } else {
                return View();
            }
        }

        /// <summary>Loads the notification and template.</summary>
        private void LoadNotificationAndTemplate() {
            try {
                // Catches every exception, so a notification failure adds an error without losing
                // the invoice data already placed in ViewData.
                ViewBag.NotificationList = NotificationConfigurationProxy.GetNotificationMasterDetailsByTenantId(TenantId.ToString());
            } catch (Exception e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
        }


        /// <summary>
        /// Gets the email audits.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public PartialViewResult GetEmailAudits(string notificationId, string invoiceId, string tenantId) {
            try {
                // Audits are filtered by notification, by tenant, and by track id. The track id is
                // the invoice id, because SendUnPaidBillEmail sets TrackId to the invoice id.
                ViewBag.NotifyAudits = NorbeVex.Notification.ServiceProxies.NotificationAuditProxy.SearchNotificationAuditDetails(new NorbeVex.Notification.Model.NotificationAuditSearchCondition {
                    NotificationId = notificationId,
                    TrackId = invoiceId,
                    TenantId = tenantId
                });
            } catch (Exception e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return PartialView();
        }

        /// <summary>
        /// Previews the un paid bill email.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="invoiceIds">The invoice ids.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        public ActionResult PreviewUnPaidBillEmail(string notificationId, Guid[] invoiceIds, Guid[] tenantIds) {
            // Both input checks run before the IsValid test, so all missing inputs are reported
            // together.
            if (string.IsNullOrEmpty(notificationId)) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_SelectNotification);
            }
            if (invoiceIds == null || invoiceIds.Length == 0 || tenantIds == null || tenantIds.Length == 0) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_SelectBill);
            }
            if (ModelState.IsValid) {
                try {
                    string ownerTenantId = TenantId.ToString();
                    // Only the first invoice and tenant pair is previewed; any further selections
                    // are ignored here.
                    Invoice invoice = BillingProxy.GetInvoiceById(invoiceIds[0], tenantIds[0]);
                    Tenant tenantInfo = TenantProxy.GetTenantDetailsByTenantId(tenantIds[0].ToString(), ownerTenantId);
                    NotificationDetails notificationDetails = NotificationServiceProxy.GetNotificationDetails(notificationId, ownerTenantId);
                    EmailDestination email = notificationDetails.NotificationDestination as EmailDestination;
                    // A notification that is not dispatched by email, or does not hold text
                    // content, adds an error. The second IsValid check keeps the null content from
                    // being used.
                    if (email == null) {
                        ModelState.AddModelError("Error", Resources.BillingResource.e_NotificationDispatch);
                    }
                    TextMessageContent content = notificationDetails.NotificationContent as TextMessageContent;

                    if (content == null) {
                        ModelState.AddModelError("Error", Resources.BillingResource.e_NotificationContent);
                    }
                    if (ModelState.IsValid) {
                        string subjectText = content.Subject;
                        string contentText = content.Content != null ? content.Content.ToString() : string.Empty;
                        // A template body, when present, replaces the notification's own content
                        // text.
                        if (content.Template != null && content.Template.TemplateContentText != null) {
                            contentText = content.Template.TemplateContentText.ToString();
                        }
                        content.Content = new StringBuilder(contentText);
                        // Subject and body both go through the template processor with the invoice
                        // and tenant as placeholder objects, the same pair SendUnPaidBillEmail
                        // supplies when sending.
                        string processedContent = TemplateProxy.GetProcessedContent(contentText, ownerTenantId, null, null, null, new object[] { invoice, tenantInfo });
                        string processedSubject = TemplateProxy.GetProcessedContent(subjectText, ownerTenantId, null, null, null, new object[] { invoice, tenantInfo });
                        // The preview shows the tenant's contact email as recipient, the address
                        // the real send also uses.
                        ViewBag.ToAddress = tenantInfo.ContactDetail.Email;
                        ViewBag.Subject = processedSubject;
                        ViewBag.BodyContent = processedContent;
                    }
                } catch (Exception e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                }
            }
            return PartialView();
        }

        /// <summary>
        /// Sends the un paid bill email.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="invoiceIds">The invoice ids.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        public JsonResult SendUnPaidBillEmail(string notificationId, Guid[] invoiceIds, Guid[] tenantIds) {
            if (string.IsNullOrEmpty(notificationId)) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_SelectNotification);
            }
            if (invoiceIds == null || invoiceIds.Length == 0 || tenantIds == null || tenantIds.Length == 0) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_SelectBill);
            }
            if (ModelState.IsValid) {
                try {
                    string tenantId = this.TenantId.ToString();
                    // Invoice ids and tenant ids are paired by position, so invoiceIds[i] belongs
                    // to tenantIds[i]. A repeated invoice id makes Dictionary.Add throw, and a
                    // shorter tenant array throws on the index. Both are caught below and reported
                    // before any mail is queued.
                    var invTenantIds = new Dictionary<Guid, Guid>();
                    for (int i = 0; i < invoiceIds.Length; i++)
                        invTenantIds.Add(invoiceIds[i], tenantIds[i]);
                    // The request's identity is cloned because the sends run on pool threads. Each
                    // worker sets the clone as its thread principal, so the proxies run as the
                    // calling user.
                    FormsIdentity formIdentity = System.Threading.Thread.CurrentPrincipal.Identity.Clone<FormsIdentity>();
                    // Sending runs in the background, and the action returns Success at once.
                    // Failures inside the task are not reported to this response.
                    Task.Factory.StartNew(() => {
                        Parallel.ForEach(invTenantIds, kvp => {
                            Thread.CurrentPrincipal = new System.Security.Principal.GenericPrincipal(formIdentity, null);
                            // Notification details are fetched once per invoice inside the loop
                            // rather than once outside it. The destination and content changed
                            // below therefore come from a separate call for each invoice.
                            NotificationDetails notificationDetails = NotificationServiceProxy.GetNotificationDetails(notificationId, tenantId);
                            EmailDestination email = notificationDetails.NotificationDestination as EmailDestination;
                            TextMessageContent content = notificationDetails.NotificationContent as TextMessageContent;
                            // reset the placeholder
                            content.Placeholder = new NotificationPlaceholder();
                            Invoice invoice = BillingProxy.GetInvoiceById(kvp.Key, kvp.Value);
                            Tenant tenantInfo = TenantProxy.GetTenantDetailsByTenantId(kvp.Value.ToString(), tenantId);
                            string email2 = tenantInfo.ContactDetail != null ? tenantInfo.ContactDetail.Email : null;
                            // The invoice and tenant become the placeholder objects and the
                            // tenant's contact email becomes the recipient. The invoice id becomes
                            // the track id that GetEmailAudits later searches by.
                            content.Placeholder.ObjectPlaceholders = new object[] { invoice, tenantInfo };
                            email.RecipientAddress = email2;
                            email.TrackId = kvp.Key.ToString();
                            NotificationServiceProxy.ProcessAndSendNotification(notificationId, tenantId, content, email);
                        });
                    });
                    return Json(new { Success = true });
                } catch (Exception e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                }
            }
            // Reached only after a validation or setup failure; every ModelState error is joined
            // into one Error string.
            return Json(new { Error = NorbeVex.View.Extensions.ErrorString(ModelState) });
        }

        /// <summary>
        /// Previews the invoice.
        /// </summary>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public ActionResult PreviewInvoice(Guid? invoiceId, Guid? tenantId) {
            if (!invoiceId.HasValue) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidInvoiceId);
            }
            if (!tenantId.HasValue) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidTenantId);
            }
            Invoice invoice = null;
            if (ModelState.IsValid) {
                try {
                    // Tenant details, parent tenant and logo go into ViewData for the invoice
                    // header, and then the invoice is fetched by its id and tenant.
                    var tenant = TenantProxy.GetTenantInfo(tenantId.Value.ToString());
                    ViewData["TenantDetails"] = tenant;
                    LoadParentTenantAndLogo(tenant.TenantDetails.ParentTenantId);
                    invoice = BillingProxy.GetInvoiceById(invoiceId.Value, tenantId.Value);
                } catch (ArgumentException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (UnauthorizedAccessException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (BillingException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                }
            }
            return View(invoice);
        }

        /// <summary>
        /// Manages the invoice.
        /// </summary>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public ActionResult ManageInvoice(Guid? invoiceId, Guid? tenantId) {
            if (!invoiceId.HasValue) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidInvoiceId);
            }
            if (!tenantId.HasValue) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidTenantId);
            }
            Invoice invoice = null;
            if (ModelState.IsValid) {
                try {
                    var tenant = TenantProxy.GetTenantInfo(tenantId.Value.ToString());
                    ViewData["TenantDetails"] = tenant;
                    LoadParentTenantAndLogo(tenant.TenantDetails.ParentTenantId);
                    invoice = BillingProxy.GetInvoiceById(invoiceId.Value, tenantId.Value);
                    if (invoice != null) {
                        // An invoice belonging to the user's own tenant is refused. The editor is
                        // therefore reached only for other tenants' invoices, and a refused
                        // request gets a null model plus the error.
                        if (invoice.TenantId.ToString().Equals(UserIdentity.TenantID, StringComparison.OrdinalIgnoreCase)) {
                            invoice = null;
                            ModelState.AddModelError("Error", Resources.BillingResource.e_EditChildBill);
                        }
                    }
                } catch (ArgumentException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (UnauthorizedAccessException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (BillingException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                }
            }
            return View(invoice);
        }
        /// <summary>
        /// Manages the invoice.
        /// </summary>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="Memo">The invoice memo.</param>
        /// <param name="lineItems">The user added line items.</param>
        [HttpPost, ValidateInput(false)]
        public ActionResult ManageInvoice(Guid? invoiceId, Guid? tenantId, string Memo, List<InvoiceLineItem> lineItems) {
            if (!invoiceId.HasValue) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidInvoiceId);
            }
            if (!tenantId.HasValue) {
                ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidTenantId);
            }
            Invoice invoice = null;
            if (ModelState.IsValid) {
                try {
                    var tenant = TenantProxy.GetTenantInfo(tenantId.Value.ToString());
                    ViewData["TenantDetails"] = tenant;
                    LoadParentTenantAndLogo(tenant.TenantDetails.ParentTenantId);
                    invoice = BillingProxy.GetInvoiceById(invoiceId.Value, tenantId.Value);
                    // Line items can be added only to a Current invoice; any other invoice can
                    // only have its memo changed.
                    if (invoice != null && invoice.InvoiceStatus == InvoiceStatus.Current) {

                        // The list is created when missing and copied when read-only, so posted
                        // items can be appended for redisplay.
                        if (invoice.LineItems == null)
                            invoice.LineItems = new List<InvoiceLineItem>();
                        if (invoice.LineItems.IsReadOnly)
                            invoice.LineItems = new List<InvoiceLineItem>(invoice.LineItems);
                        if (lineItems != null && lineItems.Count > 0) {
                            foreach (InvoiceLineItem li in lineItems) {
                                // Each posted item is checked for a missing name, characters
                                // rejected by ValidateIdentifierWithSpace, or a name over 255
                                // characters. Only the first failing rule per item is reported,
                                // but every item is processed.
                                if (string.IsNullOrWhiteSpace(li.Name)) {
                                    ModelState.AddModelError("Error", Resources.BillingResource.e_LineItemMandatory);
                                } else if (!li.Name.ValidateIdentifierWithSpace()) {
                                    ModelState.AddModelError("Error", Resources.BillingResource.e_InvalidLineItem);
                                } else if (li.Name.Length > 255) {
                                    ModelState.AddModelError("Error", Resources.BillingResource.e_LineItemNameLength);
                                }
                                // An item gets a fresh id when none was posted and is forced to
                                // the UserAdded type. It is appended only if no existing item
                                // shares its id, so a re-posted item is not shown twice.
                                if (li.Id == Guid.Empty) li.Id = Guid.NewGuid();
                                li.Type = "UserAdded";
                                li.IsUserAdded = true;
                                if (!invoice.LineItems.Any(x => x.Id == li.Id)) {
                                    invoice.LineItems.Add(li);
                                }
                            }
                        }
                        if (ModelState.IsValid) {
                            // Only the posted items, now carrying ids and type, are sent to the
                            // billing service; the merged local list serves the redisplay. The
                            // memo is written only when it differs from the stored one.
                            BillingProxy.AddInvoiceLineItem(invoice.Id, invoice.TenantId, lineItems);
                            if (invoice.Memo != Memo) {
                                BillingProxy.UpdateInvoiceMemo(invoice.Id, invoice.TenantId, Memo);
                            }
                            TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.BillingResource.s_UpdateInvoice, invoice.InvoiceNo);
                            // On success the user lands on the child bill view of the invoice's
                            // tenant, with the message carried across the redirect in TempData.
                            return RedirectToAction("ManageChildBills", new { viewTenantId = invoice.TenantId });
                        }
                    } else {
                        // For a non-current invoice, a changed memo is saved. An unchanged memo or
                        // a missing invoice falls through to the not-found error.
                        if (invoice != null && ModelState.IsValid && invoice.Memo != Memo) {
                            BillingProxy.UpdateInvoiceMemo(invoice.Id, invoice.TenantId, Memo);
                            TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.BillingResource.s_UpdateInvoiceNotes, invoice.InvoiceNo);
                            return RedirectToAction("ManageChildBills", new { viewTenantId = invoice.TenantId });
                        }
                        ModelState.AddModelError("Error", Resources.BillingResource.e_InvoiceDetailsNotFound);
                    }
                } catch (ArgumentException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (UnauthorizedAccessException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (BillingException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                }
            }
            return View(invoice);
        }
        /// <summary>
        /// Adds the invoice payment with json result.
        /// </summary>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="payment">The payment.</param>
        public JsonResult AddInvoicePayment(Guid? invoiceId, Guid? tenantId, InvoicePayment payment) {
            // Missing ids or a missing payment fail first. After that, binding errors on the
            // payment are returned as one joined string.
            if (!invoiceId.HasValue || !tenantId.HasValue || payment == null) {
                return Json(new { Error = Resources.BillingResource.e_InvalidInput });
            } else if (!ModelState.IsValid) {
                return Json(new { Error = NorbeVex.View.Extensions.ErrorString(ModelState) });
            } else {
                try {
                    // Invoice and tenant ids come from the parameters and override any values
                    // bound into the payment.
                    payment.InvoiceId = invoiceId.Value;
                    payment.TenantId = tenantId.Value;
                    BillingProxy.AddInvoicePayment(payment);
                    return Json(new { Success = Resources.BillingResource.s_PaymenyMade });
                } catch (ArgumentException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    return Json(new { Error = e.Message });
                } catch (UnauthorizedAccessException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    return Json(new { Error = e.Message });
                } catch (BillingException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    return Json(new { Error = e.Message });
                }
            }
        }

        /// <summary>
        /// Deletes the invoice payment.
        /// </summary>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="paymentId">The payment id.</param>
        public JsonResult DeleteInvoicePayment(Guid? invoiceId, Guid? tenantId, Guid? paymentId) {
            if (!invoiceId.HasValue || !tenantId.HasValue || !paymentId.HasValue) {
                return Json(new { Error = Resources.BillingResource.e_Input });
            } else {
                try {
                    Invoice invoice = BillingProxy.GetInvoiceById(invoiceId.Value, tenantId.Value);
                    if (invoice == null) {
                        return Json(new { Error = Resources.BillingResource.e_InvoiceDetails });
                    } else if (invoice.Payments != null && invoice.Payments.Any(x => x.Id == paymentId)) {
                        // A read-only collection is copied first, because Remove would throw on
                        // it.
                        if (invoice.Payments.IsReadOnly) {
                            invoice.Payments = new List<InvoicePayment>(invoice.Payments);
                        }
                        // Single finds the one payment whose presence Any just confirmed. It is
                        // removed, and the whole invoice is saved back.
                        InvoicePayment payment = invoice.Payments.Single(x => x.Id == paymentId);
                        invoice.Payments.Remove(payment);
                        BillingProxy.UpdateInvoice(invoice);
                        return Json(new { Success = Resources.BillingResource.s_DeletePayment });
                    } else {
                        return Json(new { Error = Resources.BillingResource.e_PaymentDetails });
                    }
                } catch (ArgumentException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    return Json(new { Error = e.Message });
                } catch (UnauthorizedAccessException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    return Json(new { Error = e.Message });
                } catch (BillingException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    return Json(new { Error = e.Message });
                }
            }
        }

        /// <summary>
        /// Downloads the invoice.
        /// </summary>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public ContentResult DownloadInvoice(Guid? invoiceId, Guid? tenantId) {
            if (!invoiceId.HasValue || !tenantId.HasValue) {
                return Content(Resources.BillingResource.e_InputParameter);
            } else {
                string errorMessage = string.Empty;
                // The response is cleared and buffered so the PDF bytes form the whole body, and
                // the charset is emptied for the binary content.
                Response.Clear();
                Response.Buffer = true;
                Response.Charset = "";
                try {
                    var tenant = TenantProxy.GetTenantInfo(tenantId.Value.ToString());
                    ViewData["TenantDetails"] = tenant;
                    LoadParentTenantAndLogo(tenant.TenantDetails.ParentTenantId);
                    Invoice invoice = BillingProxy.GetInvoiceById(invoiceId.Value, tenantId.Value);
                    if (invoice != null) {
                        // The file name is the invoice number, an underscore, today's short date
                        // in the server culture, and ".pdf".
                        Response.AddHeader("content-disposition", "attachment;filename=" + invoice.InvoiceNo + "_" + DateTime.Now.ToShortDateString() + ".pdf");
                        Response.ContentType = "application/pdf";
                        // The invoice is rendered through the web forms template to HTML, using
                        // the ViewData set above, then converted to PDF directly into the output
                        // stream.
                        string resultView = RenderViewToString<Invoice>("~/Views/Billing/DownloadInvoiceTemplate.aspx", invoice, this.ControllerContext);
                        PdfConverterUtility.ConvertHtmlToPdf(resultView, Response.OutputStream);
                    } else {
                        errorMessage = Resources.BillingResource.e_InvoiceDetails;
                    }
                } catch (ArgumentException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (UnauthorizedAccessException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                } catch (BillingException e) {
                    ExceptionService.HandleException(e, PolicyName);
                    ModelState.AddModelError("Error", e.Message);
                }
                // Flush sends the buffered PDF, SuppressContent drops anything written later, and
                // CompleteRequest ends the pipeline. The Content result only satisfies the
                // action's return type.
                Response.Flush();
                Response.SuppressContent = true;
                HttpContext.ApplicationInstance.CompleteRequest();
                return Content(errorMessage);
            }
        }

        /// <summary>Renders the View to string.</summary>
        /// <param name="viewPath">The view path.</param>
        /// <param name="model">The model.</param>
        /// <param name="controllerContext">The controller context.</param>
        protected string RenderViewToString<T>(string viewPath, T model, ControllerContext controllerContext) {
            // Renders a web forms view to a string. The view gets a typed dictionary holding the
            // model plus a copy of every controller ViewData entry, and an empty TempData. Render
            // writes into the StringWriter, whose text is returned.
            using (StringWriter sw = new StringWriter()) {
                WebFormView view = new WebFormView(controllerContext, viewPath);
                var viewContext = new ViewDataDictionary<T>(model);
                foreach (var pair in this.ViewData)
                    viewContext.Add(pair.Key, pair.Value);
                ViewContext viewResult = new ViewContext(controllerContext, view, viewContext, new TempDataDictionary(), sw);
                viewResult.View.Render(viewResult, sw);
                return sw.ToString();
            }
        }

        #region Reports



        /// <summary>
        /// Loads the update usage.
        /// </summary>
        public ActionResult ManageUsageData(string usageCode, DateTime? usageDate, double amount = 1) {
            try {
                // Without a usage code, the license's first usage is preselected. Without a date,
                // the current time is used, and the amount defaults to 1.
                var tenantLicense = LicenseProxy.GetTenantLicense(TenantId.ToString());
                if (string.IsNullOrEmpty(usageCode) && tenantLicense.LicenseUsageDetails != null && tenantLicense.LicenseUsageDetails.Count > 0) {
                    usageCode = tenantLicense.LicenseUsageDetails.First().Value.UsageCode;
                }

                if (!usageDate.HasValue)
                    usageDate = DateTime.Now;
                // Usages is null when the license has no usage details, and the view must cope
                // with that.
                ViewBag.Usages = tenantLicense.LicenseUsageDetails != null ? tenantLicense.LicenseUsageDetails.Values.ToList() : null;
                ViewBag.usageCode = usageCode;
                ViewBag.amount = amount;
                ViewBag.usageDate = usageDate;
                ViewBag.TenantLicense = tenantLicense;
                // Only a POST records usage, while a GET just fills the form. The success message
                // travels through ModelState under the Success key.
                if (Request.HttpMethod == "POST") {
                    if (!string.IsNullOrEmpty(usageCode)) {
                        // Writes the log row and updates the running total in one transaction.
                        BillingController.InsertLogMeteringDetails(TenantId.ToString(), usageCode, amount, usageDate.Value);
                        this.ModelState.AddModelError("Success", string.Format(CultureInfo.InvariantCulture, Resources.BillingResource.s_UsageInsert, usageCode, amount, usageDate));

                    } else {
                        this.ModelState.AddModelError("Error", Resources.BillingResource.e_ChooseUsage);
                    }
                }
            } catch (Exception e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }

            return View();
        }


        /// <summary>
        /// Deletes the meter log.
        /// </summary>
        /// <param name="id">The id.</param>
        public ActionResult DeleteMeterLog(String id) {
            // Subtracts the log row's amount from the tenant's running total for that usage code,
            // then deletes the log row, in one command under a read-committed scope. The update
            // must come first because it reads the amount and code from the row being deleted.
            // Example: total 10 and log amount 3 leave 7 with the row gone. Every subquery is
            // limited to the current tenant, so another tenant's id matches nothing.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted })) {
                StringBuilder query = new StringBuilder();
                query.Append("UPDATE Metering SET Metering_UsageAmount = Metering_UsageAmount - (SELECT MeteringLog_Amount FROM MeteringLog WHERE MeteringLog_Id=@id AND MeteringLog_TenantId=@tenantId),")
                .Append(" Metering_UpdatedOn = @updatedOn, Metering_UpdatedBy = @updatedBy WHERE Metering_UsageCode = (SELECT MeteringLog_UsageCode FROM MeteringLog WHERE MeteringLog_Id=@id AND MeteringLog_TenantId=@tenantId) AND Metering_TenantId = @tenantId; ")
                .Append("DELETE FROM MeteringLog WHERE MeteringLog_Id=@id AND MeteringLog_TenantId=@tenantId;");
                Database database = CelloDbFactory.CreateDataBase("NorbeVexConnectionString");
                DbCommand command = database.DbProviderFactory.CreateCommand();
                command.CommandText = query.ToString();
                DbHelper.AddParameter("@id", id, database, command);
                DbHelper.AddParameter("@tenantId", TenantId, database, command);
                DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, database, command);
                DbHelper.AddParameter("@updatedOn", DateTime.Now, database, command);
                database.ExecuteNonQuery(command);
                transactionScope.Complete();
            }
            // Returns the browser to the referring page once the change is committed.
            return Redirect(Request.UrlReferrer.AbsoluteUri);
        }

        /// <summary>
        /// Records the metering.
        /// </summary>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="tenantId">The tenant id</param>
        /// <param name="date">The date.</param>
        private static void InsertLogMeteringDetails(string tenantId, string usageCode, double amount, DateTime date) {
            // The log insert and the total update share one transaction scope, so the log row and
            // the Metering total commit together or not at all.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted })) {
                StringBuilder sb = new StringBuilder("INSERT INTO MeteringLog(MeteringLog_UsageCode,MeteringLog_Amount,MeteringLog_TenantID,");
                sb.Append(" MeteringLog_LoggedBy,MeteringLog_LoggedDate) OUTPUT Inserted.MeteringLog_ID")
                    .Append(" VALUES (@usageCode,@amount,@tenantId,@loggedBy,@date);");
                Database database = CelloDbFactory.CreateDataBase("NorbeVexConnectionString");
                DbCommand command = database.DbProviderFactory.CreateCommand();
                command.CommandText = sb.ToString();
                command.CommandType = System.Data.CommandType.Text;
                DbHelper.AddParameter("@usageCode", usageCode, database, command);
                DbHelper.AddParameter("@date", date, database, command);
                DbHelper.AddParameter("@tenantId", tenantId, database, command);
                DbHelper.AddParameter("@amount", amount, database, command);
                DbHelper.AddParameter("@loggedBy", UserIdentity.UserId, database, command);
                // ExecuteScalar runs the insert, and its OUTPUT clause yields the new log id.
                database.ExecuteScalar(command);
                // increment the usage
                BillingController.IncrementMeterUsage(tenantId, usageCode, amount, date);
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Increments the meter usage.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="date">The date.</param>
        private static void IncrementMeterUsage(string tenantIdentifier, string usageCode, double amount, DateTime date) {
            // Keeps one Metering row per tenant and usage code. It finds that row's id, then adds
            // the amount to the existing total or inserts a new row with status 1. Example: an
            // existing total of 5 plus 2 gives 7, while no row gives a new row of 2. The given
            // date is stamped as the created or updated time.
            Database database = CelloDbFactory.CreateDataBase("NorbeVexConnectionString");
            StringBuilder sb = new StringBuilder("SELECT Metering_ID from Metering");
            sb.Append(" WHERE Metering_TenantID = @tenantId AND Metering_UsageCode=@usageCode");
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = sb.ToString();
            DbHelper.AddParameter("@usageCode", usageCode, database, cmd);
            DbHelper.AddParameter("@tenantId", tenantIdentifier, database, cmd);
            // A null scalar, meaning no row, converts to an empty string, which selects the insert
            // branch.
            string recordId = Convert.ToString(database.ExecuteScalar(cmd));
            sb = new StringBuilder();
            cmd = database.DbProviderFactory.CreateCommand();
            // add new usage
            if (string.IsNullOrEmpty(recordId)) {
                sb.Append(" INSERT INTO Metering (Metering_TenantID,Metering_UsageCode,Metering_UsageAmount,Metering_CreatedBy,Metering_CreatedOn,Metering_Status)");
                sb.Append(" VALUES (@tenantId, @usageCode,@amount, @createdBy, @createdOn, 1)");
                DbHelper.AddParameter("@usageCode", usageCode, database, cmd);
                DbHelper.AddParameter("@tenantId", tenantIdentifier, database, cmd);
                DbHelper.AddParameter("@createdBy", UserIdentity.UserId, database, cmd);
                DbHelper.AddParameter("@createdOn", date, database, cmd);
            } else {
                sb.Append("UPDATE Metering SET Metering_UsageAmount = Metering_UsageAmount + @amount,")
                    .Append(" Metering_UpdatedOn = @updatedOn, Metering_UpdatedBy = @updatedBy WHERE Metering_ID = @meteringId ");
                DbHelper.AddParameter("@meteringId", recordId, database, cmd);
                DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, database, cmd);
                DbHelper.AddParameter("@updatedOn", date, database, cmd);
            }
            cmd.CommandText = sb.ToString();
            // @amount is added after the branch because both the insert and the update use it.
            DbHelper.AddParameter("@amount", amount, database, cmd);
            database.ExecuteNonQuery(cmd);
        }

        #region Dashboard



        /// <summary>
        /// Shows the dashboard page.
        /// <para> No ViewData returns.</para>
        /// </summary>
        public ActionResult Dashboard() {
            // Types are read for the user's tenant from UserIdentity, not the controller's
            // TenantId. An error is added unless a type matches either listed id, and the view
            // renders either way.
            var tenantTypes = TenantTypesProxy.GetTenantTypes(UserIdentity.TenantID);
            if (!tenantTypes.Any(x => x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15"
                || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d")) {
                this.ModelState.AddModelError("Error", "Billing dashboard is available only for ISV and Reseller tenants.");
            }
            return View();
        }

        /// <summary>
        /// Groups the revenues by month to get sum of month-over-month revenues in specific year and shows the revenues chart.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="hideChart">if set to <c>true</c> [hide chart].</param>
        public PartialViewResult TotalRevenues(int? year, bool hideChart = false) {
            ViewBag.hideChart = hideChart;
            // Both dates default to today, so the view gets values even if parsing or the proxy
            // call fails.
            DateTime fromDate = DateTime.Today; DateTime toDate = DateTime.Today;
            try {
                // correcting year value
                if (year == null || year > DateTime.Now.Year || year <= DateTime.MinValue.Year) year = DateTime.Now.Year;
                // A missing year, a future year, or a year of 1 or less becomes the current year,
                // and the view receives that corrected year. The range runs from January 1 to
                // December 31.
                fromDate = DateTime.ParseExact(("01/01/" + year), "MM/dd/yyyy", CultureInfo.InvariantCulture);
                toDate = DateTime.ParseExact(("12/31/" + year), "MM/dd/yyyy", CultureInfo.InvariantCulture);
                ViewData["RevenueData"] = BillingProxy.GetRevenues(fromDate, toDate);
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            ViewBag.year = year;
            ViewBag.fromDate = fromDate;
            ViewBag.toDate = toDate;
            return PartialView();
        }

        /// <summary>
        /// Gets the top revenue tenants for the given year.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="topCount">The top count.</param>
        /// <param name="hideTable">if set to <c>true</c> [hide table].</param>
        public PartialViewResult TopRevenueTenants(int? year, int topCount = 5, bool hideTable = false) {
            ViewBag.hideTable = hideTable;
            //find top allowed revenue tenants for specified time
            DateTime? fromDate = null; DateTime? toDate = null;
            Dictionary<string, TenantDetails> list;
            try {
                // An out-of-range year leaves both dates null, meaning all time.
                // GetActiveTenantsDuring then returns every immediate child.
                if (year != null && year <= DateTime.Now.Year && year > DateTime.MinValue.Year) {
                    fromDate = DateTime.ParseExact(("01/01/" + year), "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    toDate = DateTime.ParseExact(("12/31/" + year), "MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
                // topCount outside 1..50 resets to 5, so for example 0 and 51 both become 5.
                if (topCount <= 0 || topCount > 50) topCount = 5;
                ViewData["TotalStats"] = BillingProxy.GetBillStatistics(new BillStatisticsSearchCondition { TopTenants = topCount, FromDate = fromDate, ToDate = toDate });
                ViewData["TotalRevenue"] = BillingProxy.GetRevenues(fromDate, toDate);
                // Children created after the end of the period are left out of the tenant list.
                list = GetActiveTenantsDuring(toDate);
                ViewData["TenantList"] = list;
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            ViewBag.year = year;
            ViewBag.topCount = topCount;
            ViewBag.fromDate = fromDate;
            ViewBag.toDate = toDate;
            return PartialView();
        }

        /// <summary>
        /// Shows the revenue for each tenant.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="condition">The condition.</param>
        public PartialViewResult RevenuesByTenants(int? year, BillStatisticsSearchCondition condition) {
            try {
                if (condition == null) {
                    condition = new BillStatisticsSearchCondition();
                }
                // A valid year overrides the posted condition's dates with that calendar year;
                // otherwise the condition's own dates, possibly none, are used.
                if (year != null && year <= DateTime.Now.Year && year > DateTime.MinValue.Year) {
                    condition.FromDate = DateTime.ParseExact(("01/01/" + year), "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    condition.ToDate = DateTime.ParseExact(("12/31/" + year), "MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
                var list = BillingProxy.GetBillStatistics(condition);
                var tenantList = TenantRelationProxy.GetAllImmediateChildTenants(TenantId.ToString());
                ViewData["TenantList"] = tenantList;
                ViewData["BillStatistics"] = list;
                ViewData["SearchCondition"] = condition;
                ViewData["year"] = year;
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return PartialView();
        }

        /// <summary>
        /// Shows the tenant revenues trends.
        /// </summary>
        /// <param name="chartType">Type of the chart.</param>
        /// <param name="selectedTenantIds">The selected tenant ids.</param>
        /// <param name="minYear">The min year.</param>
        /// <param name="maxYear">The max year.</param>

        public PartialViewResult TenantRevenuesTrends(string chartType, string[] selectedTenantIds, int? minYear, int? maxYear) {
            ViewBag.chartType = chartType;
            // Defaults to a five-year window ending this year, with minYear set to this year minus
            // 4.
            if (minYear == null) {
                minYear = DateTime.Today.Year - 4;
            }
            if (maxYear == null) {
                maxYear = DateTime.Today.Year;
            }
            ViewBag.minYear = minYear;
            ViewBag.maxYear = maxYear;
            try {
                // Without the View_InvoiceDashboard permission nothing is loaded, and the partial
                // renders without statistics.
                if (AccessControlProxy.CheckPermission("View_InvoiceDashboard")) {
                    var tenantList = TenantRelationProxy.GetAllImmediateChildTenants(TenantId.ToString());
                    ViewData["TenantList"] = tenantList;
                    // No selection means all immediate children.
                    if (selectedTenantIds == null && tenantList != null) {
                        selectedTenantIds = tenantList.Keys.ToArray();
                    }
                    ViewBag.selectedTenantIds = selectedTenantIds;
                    Dictionary<string, Dictionary<Guid, BillStatistics>> billStatistics = new Dictionary<string, Dictionary<Guid, BillStatistics>>();
                    // Runs one statistics query per year, keyed by the year as text. The count is
                    // maxYear - minYear + 1, so a minimum 4 below the maximum gives five queries.
                    // A minimum above the maximum makes the count negative, and Enumerable.Range
                    // throws ArgumentOutOfRangeException, which the ArgumentException catch
                    // reports.
                    foreach (var year in Enumerable.Range(minYear.Value, maxYear.Value - minYear.Value + 1)) {
                        BillStatisticsSearchCondition condition = new BillStatisticsSearchCondition();
                        condition.TenantIds = selectedTenantIds != null ? selectedTenantIds.Select(x => Guid.Parse(x)).ToArray() : null;
                        condition.FromDate = DateTime.ParseExact(("01/01/" + year), "M/d/yyyy", CultureInfo.InvariantCulture);
                        condition.ToDate = DateTime.ParseExact(("12/31/" + year), "M/d/yyyy", CultureInfo.InvariantCulture);
                        Dictionary<Guid, BillStatistics> list = BillingProxy.GetBillStatistics(condition);
                        billStatistics.Add(year.ToString(), list);
                    }
                    ViewData["BillStatistics"] = billStatistics;
                }
            } catch (ArgumentException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (UnauthorizedAccessException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            } catch (BillingException e) {
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return PartialView();
        }

        /// <summary>
        /// Gets all active tenants.
        /// </summary>
        /// <param name="toDate">To date.</param>
        private Dictionary<string, TenantDetails> GetActiveTenantsDuring(DateTime? toDate) {
            Dictionary<string, TenantDetails> allTenants = TenantRelationProxy.GetAllImmediateChildTenants(TenantId.ToString());
            // With no end date, the proxy's dictionary is returned as it is, possibly null. With
            // an end date, the result is a new dictionary of children created on or before that
            // date, empty when there are none.
            if (!toDate.HasValue) return allTenants;
            Dictionary<string, TenantDetails> tenantFilter = new Dictionary<string, TenantDetails>();
            if (allTenants != null && allTenants.Count > 0) {
                foreach (var tenant in allTenants) {
                    if (tenant.Value.CreatedOn <= toDate) {
                        tenantFilter.Add(tenant.Key, tenant.Value);
                    }
                }
            }
            return tenantFilter;
        }

        /// <summary>
        /// Show the Tax report details.
        /// </summary>
        /// <param name="month">The month.</param>
        public ActionResult TaxReport(int month = 0) {
            try {
                // A month below 1 becomes the current month. A month later than the current one is
                // taken from last year; for example, month 11 asked for in March covers November
                // of the previous year.
                if (month < 1) month = DateTime.Today.Month;
                int year = month > DateTime.Now.Month ? DateTime.Today.Year - 1 : DateTime.Today.Year;

                ViewData["currMonth"] = month;
                ViewData["currYear"] = year;
                DateTime fromDate = DateTime.ParseExact(month + "/1/" + year, "M/d/yyyy", CultureInfo.InvariantCulture);
                // toDate is fromDate plus the month's length, which is the first day of the next
                // month; a 30-day April gives May 1.
                DateTime toDate = fromDate.AddDays(DateTime.DaysInMonth(year, month));
                Dictionary<Guid, TaxReport> stats = BillingProxy.GetTaxReports(fromDate, toDate);
                ViewData["Stats"] = stats;
                Dictionary<DateTime, Tuple<int, double, double, double>> revenues = BillingProxy.GetRevenues(fromDate, toDate);
                ViewData["Revenues"] = revenues;
                // Tenant details are looked up only for tenants that appear in the tax statistics.
                if (stats != null && stats.Count > 0) {
                    string[] tenants = stats.Keys.Select(x => x.ToString()).ToArray();
                    Dictionary<string, TenantDetails> details = TenantProxy.GetTenantDetailsForShareUsers(tenants);
                    ViewData["TenantList"] = details;
                }
            } catch (BillingException e) {
                // Only BillingException is caught here; any other failure goes to the
                // [HandleError] filter.
                ExceptionService.HandleException(e, PolicyName);
                ModelState.AddModelError("Error", e.Message);
            }
            return View();
        }

        #endregion
                #endregion
    }
}
