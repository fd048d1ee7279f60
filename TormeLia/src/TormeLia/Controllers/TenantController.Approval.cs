/*
 * Runs the tenant approval screens and the helpers that fill tenant edit forms with choices and
 * check license and billing changes. The approve, reject and activate actions change a tenant's
 * approval status through the tenant proxy and report back either through ModelState and a partial
 * view or through TempData and a redirect to the tenant list. The list-loading helpers put select
 * lists into ViewData under fixed keys that the views read. The license and discount helpers
 * report problems by adding ModelState errors, so a caller must check ModelState after calling
 * them.
 */
namespace TormeLia.Controllers
{
    using NorbeVex.Library;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Library.Exceptions;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model.AccessControlManagement;
    using NorbeVex.Model.Configuration;
    using NorbeVex.Model.LicenseManagement;
    using NorbeVex.Model.TenantManagement;
    using NorbeVex.Model.ViewManagement;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Billing.ServiceProxies;
    using NorbeVex.Integration.ServiceContracts;
    using NorbeVex.Integration.ServiceProxies;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.LicenseManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using NorbeVex.ServiceProxies;
    using NorbeVex.View;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using NorbeVex.ServiceProxies.AccessControlManagement;
    using NorbeVex.ServiceProxies.LicenseManagement;
    using NorbeVex.ServiceProxies.TenantManagement;
    using NorbeVex.ServiceProxies.Configuration;
    using Resources;
    using System.Globalization;
    using TormeLia.Models;

    /// <summary>
    /// Tenant Controller
    /// </summary>
    public partial class TenantController : CelloController
    {
        /// <summary>
        /// Reads the discount code from the tenant's extended column "Extn_DiscountCode" and, if it
        /// has a value, looks up the discounted price plan for that code, package, parent tenant
        /// and current plan. Both results come back through the ref parameters. If the tenant has
        /// no code, the caller's discountCode is left unchanged.
        /// </summary>
        private void ManageTenantDiscountCodes(Tenant tenant, TenantLicense tenantLicense, string parentId, ref string discountCode, ref string discountedPricePlanId, string licensePackageId)
        {
            // Any exception from the extended-row access or the lookup is turned into invalid-code
            // errors rather than passed on, so the form redisplays instead of failing.
            try
            {
                //Validate the discount code and fetch discounted price plan
                if (tenant.ExtendedRow != null && tenant.ExtendedRow.ExtendedEntityColumnValues != null && tenant.ExtendedRow.ExtendedEntityColumnValues.Count > 0 && tenant.ExtendedRow.ExtendedEntityColumnValues.ContainsKey("Extn_DiscountCode") && !string.IsNullOrEmpty(tenant.ExtendedRow.ExtendedEntityColumnValues["Extn_DiscountCode"].Value))
                {
                    discountCode = tenant.ExtendedRow.ExtendedEntityColumnValues["Extn_DiscountCode"].Value;
                    discountedPricePlanId = TenantExtensions.GetDiscountedPricePlanId(discountCode, licensePackageId, parentId, tenantLicense.PricePlanId);
                }
            }
            catch (Exception)
            {
                // The empty message under "DiscountCode" only marks the field as invalid. The
                // readable text goes under "TenantErrorMessage".
                ModelState.AddModelError("DiscountCode", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_InvalidDiscountCode);
            }

            // Runs whether or not the try block threw. A code together with a package but no
            // discounted plan means the code did not apply. With no package selected, an unmatched
            // code is not reported here.
            if (!string.IsNullOrEmpty(discountCode) && !string.IsNullOrEmpty(licensePackageId) && string.IsNullOrEmpty(discountedPricePlanId))
            {
                ModelState.AddModelError("DiscountCode", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_InvalidDiscountCode);
            }
        }

        /// <summary>
        /// Returns true only when the package, price plan or start date has changed, auto-debit
        /// still applies after the trial check, the billing mode is prepaid, the payment account is
        /// usable and the new license starts today. Every other path returns false. billSetting is
        /// always reset and, once a price plan is given, filled from that plan's bill frequency, so
        /// the caller can use it even when the result is false.
        /// </summary>
        private bool CheckLicenseUpgrade(Tenant tenant, TenantLicense tenantLicense, out BillingSetting billSetting)
        {
            var tenantGuid = Guid.Parse(tenant.TenantDetails.TenantCode);
            string pricePlanId = tenantLicense.PricePlanId;
            string licensePackageId = tenantLicense.PackageId;
            billSetting = null;
            // With no price plan there is nothing to bill, so the method returns before any proxy
            // call and billSetting stays null.
            if (String.IsNullOrEmpty(pricePlanId)) return false;

            TenantLicense oldLicense = LicenseProxy.GetTenantLicense(tenant.TenantDetails.TenantCode);
            // Falls back to the inactive license so a tenant without an active one can still be
            // compared.
            if (oldLicense == null)
            {
                oldLicense = LicenseProxy.GetInActiveTenantLicense(tenant.TenantDetails.TenantCode);
            }

            PricePlan pricePlan = BillingPlanProxy.GetPricePlan(Guid.Parse(pricePlanId), Guid.Parse(tenant.TenantDetails.ParentTenantId));
            billSetting = BillingProxy.GetBillingSetting(pricePlan.BillFrequency, tenantGuid);

            // Any single difference starts the change handling: a package id that differs ignoring
            // case, a different plan id, or a start date on another calendar day. A change in the
            // time of day alone does not count.
            if (!licensePackageId.Equals(oldLicense.PackageId, StringComparison.OrdinalIgnoreCase) ||
               oldLicense.PricePlanId != pricePlanId ||
               oldLicense.ValidityStart.Date != tenantLicense.ValidityStart.Date)
            {
                // Fetches the package details for the newly chosen package id and uses its
                // ExpiryDays as the trial length.
                PackageDetails oldPackage = LicenseProxy.GetPackageDetailsByPackageId(licensePackageId);
                bool enableAutoDebit = tenant.TenantDetails.EnableAutoDebit;
                // Auto-debit is switched off only while a trial is still running. The trial is
                // measured from the earliest license in the history. For example, if the first
                // license started 10 days ago and ExpiryDays is 30, the trial is still running, so
                // no charge is taken yet.
                if (oldPackage.ExpiryDays > 0 && oldLicense.TrialEndDate != null && oldLicense.TrialEndDate > DateTime.Now)
                {
                    var licenseHistory = LicenseProxy.GetTenantLicenseHistory(tenant.TenantDetails.TenantCode);
                    var firstLicense = licenseHistory.OrderBy(x => x.ValidityStart).First();
                    var firstTrialEndDate = firstLicense.ValidityStart.AddDays(oldPackage.ExpiryDays);
                    if (firstTrialEndDate > DateTime.Now)
                    {
                        enableAutoDebit = false;
                    }
                }

                if (enableAutoDebit && billSetting.Mode == BillCycleMode.Prepaid)
                {
                    var paymentAccountSetting = PaymentProxy.GetAccountSetting(tenantGuid);
                    // The store key must split on '/' into exactly two parts, and the account must
                    // have an active status. Otherwise the change is blocked with a
                    // payment-details error.
                    if (paymentAccountSetting == null || string.IsNullOrEmpty(paymentAccountSetting.StoreKey) || paymentAccountSetting.StoreKey.Split('/').Length != 2 || paymentAccountSetting.Status == false)
                    {
                        ModelState.AddModelError("Error", TenantResource.e_PaymentDetails);
                        return false;
                    }
                    // A prepaid change that starts on a later day returns false, so no immediate
                    // charge is signalled.
                    return tenantLicense.ValidityStart.Date == DateTime.Today;
                }
            }

            // Realigns the billing cycle only in prepaid mode, when the global prepaid setting is
            // off and both licenses have trial end dates that differ.
            if (billSetting.Mode == BillCycleMode.Prepaid && !ConfigHelper.ApplyGlobalBillSettingForPrepaidMode && (tenantLicense.TrialEndDate != null && oldLicense.TrialEndDate != null && tenantLicense.TrialEndDate != oldLicense.TrialEndDate))
            {
                billSetting.TenantId = Guid.Parse(tenant.TenantDetails.TenantCode);
                // Keeps the gap between the start day and the charge day. For example, with
                // ChargeDay 5, StartDay 1 and a trial ending on day 20, ChargeDay becomes 20 + (5
                // - 1) = 24. StartDay must still hold its old value here, which is why it is
                // updated on the next line.
                billSetting.ChargeDay = (tenantLicense.TrialEndDate.Value.Day + (billSetting.ChargeDay - billSetting.StartDay));
                billSetting.StartDay = tenantLicense.TrialEndDate.Value.Day;
                BillingProxy.UpdateBillingSetting(billSetting);
            }
            return false;
        }

        /// <summary>
        /// Fills the company-size drop-down with pickup-list values read under the product admin
        /// tenant, with companySize preselected.
        /// </summary>
        private void LoadCompanySize(string companySize)
        {
            List<PickupListValue> companySizeList = new List<PickupListValue>();
            companySizeList = PickupListProxy.GetAllPickupListValues("4405b143-ba1e-4554-8b32-fe31bab8d5ba", ProductAdminConstants.ProductAdminTenantId);

            var companySizeDetails = new Dictionary<string, string>();
            // The empty key with "-Select-" comes first, so a tenant without a size shows the
            // placeholder. Dictionary.Add throws if a pickup value's Id repeats a key already
            // added, including the empty one.
            companySizeDetails.Add("", "-Select-");

            if (companySizeList != null && companySizeList.Count > 0)
            {
                companySizeList.ForEach(cs => companySizeDetails.Add(cs.Id, cs.ValueText));
            }

            ViewData["Tenant.CompanySize"] = new SelectList(companySizeDetails, "Key", "Value", companySize);
        }

        /// <summary>
        /// Builds the tenant-type choices from the types the current tenant holds, not from the
        /// full list. lstTypes supplies the ids to preselect.
        /// </summary>
        private void LoadTenantTypes(List<TenantType> lstTypes)
        {
            List<TenantType> tenantTypes = TenantTypesProxy.GetTenantTypes();
            List<TenantType> availableTypes = TenantTypesProxy.GetTenantTypes(TenantId);
            List<TenantType> actualTenantTypes = new List<TenantType>();
            if (availableTypes != null)
            {
                // The widest choice (SMB, Enterprise, Reseller) is offered when the tenant holds
                // this type. A tenant holding the Reseller id gets SMB and Enterprise. Any other
                // tenant gets OrgUnit only. A null availableTypes leaves the list empty.
                if (availableTypes.Any(x => x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15"))
                {
                    actualTenantTypes.Add(new TenantType { ID = "1056db3b-a45d-414b-8dff-4c9833a9988e", Name = "SMB" });
                    actualTenantTypes.Add(new TenantType { ID = "88144449-0a44-4da7-950c-d18c937dcf44", Name = "Enterprise" });
                    actualTenantTypes.Add(new TenantType { ID = "af4d738c-6b7c-49b3-afa8-f7840568ba9d", Name = "Reseller" });
                }
                else
                    if (availableTypes.Any(x => x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"))
                    {
                        actualTenantTypes.Add(new TenantType { ID = "1056db3b-a45d-414b-8dff-4c9833a9988e", Name = "SMB" });
                        actualTenantTypes.Add(new TenantType { ID = "88144449-0a44-4da7-950c-d18c937dcf44", Name = "Enterprise" });
                    }
                    else
                        actualTenantTypes.Add(new TenantType { ID = "a459db23-d2bd-4b7a-a761-deb236499c1a", Name = "OrgUnit" });
            }

            // With no lstTypes, the array holds a single null, so Contains matches none of the
            // fixed ids and nothing is preselected.
            string[] tenantTypesIDs = new string[1];
            if (lstTypes != null)
            {
                tenantTypesIDs = lstTypes.Select(lt => lt.ID).ToArray();
            }

            if (actualTenantTypes.Count > 0)
            {
                // Ordering by name shows Enterprise, OrgUnit, Reseller, SMB in alphabetical order,
                // whichever subset applies. The sequence is lazy and is read when the view
                // enumerates it.
                var taskTypes = actualTenantTypes.OrderBy(x => x.Name).Select(t => new SelectListItem { Text = t.Name, Value = t.ID, Selected = tenantTypesIDs.Contains(t.ID) ? true : false });
                ViewData["Tenant.Types"] = taskTypes;
            }
            else
            {
                // Only reached when availableTypes was null, because every non-null branch adds at
                // least one type.
                ViewData["Tenant.Types"] = new SelectList(new string[] { "Not Found!" });
            }
        }

        /// <summary>
        /// Loads the Price Plan List based on the Package Id
        /// </summary>
        /// <param name="packageId">The Package Id</param>
        /// <param name="pricePlanId">The Selected Price Plan Id</param>
        private void LoadPricePlanList(string packageId, string pricePlanId)
        {
            // Without the privilege, no PricePlanList entry is set at all, so the view must cope
            // with it missing.
            if (!UserIdentity.HasPrivilege("View_PricePlan"))
            {
                return;
            }

            var pricePlanList = new List<SelectListItem>();
            pricePlanList.Add(new SelectListItem { Text = "--Choose a plan--", Value = "" });
            // Stored before the package check, so a privileged user always gets at least the
            // placeholder entry.
            ViewData["PricePlanList"] = pricePlanList;

            if (string.IsNullOrEmpty(packageId))
            {
                return;
            }

            try
            {
                // Plans are read for the current tenant, unlike GetPricePlans, which uses the
                // package owner's tenant.
                Dictionary<Guid, PricePlan> pricePlans = BillingPlanProxy.GetPricePlansByPackageId(Guid.Parse(packageId),Guid.Parse(TenantId));
                if (pricePlans != null)
                {
                    foreach (PricePlan pricePlan in pricePlans.Values)
                    {
                        // Matches on the Guid's default lowercase text form, so the comparison is
                        // case-sensitive and an uppercase pricePlanId selects nothing.
                        pricePlanList.Add(new SelectListItem { Text = pricePlan.Name, Value = pricePlan.Id.ToString(), Selected = pricePlan.Id.ToString() == pricePlanId });
                    }
                }
                // Stores the same list object again. After a billing or access error, ViewData
                // keeps only the placeholder.
                ViewData["PricePlanList"] = pricePlanList;
            }
            catch (BillingException blEx)
            {
                ExceptionService.HandleException(blEx, DefaultPolicy);
                ModelState.AddModelError("Error", blEx.Message);
            }
            catch (UnauthorizedAccessException uae)
            {
                ExceptionService.HandleException(uae, DefaultPolicy);
                ModelState.AddModelError("Error", uae.Message);
            }
        }

        /// <summary>
        /// Returns the list of Price Plans in JSON format
        /// </summary>
        /// <param name="packageId">The Package Id</param>
        /// <returns>List of Price Plans in JSON format</returns>
        public JsonResult GetPricePlans(string packageId)
        {
            // An empty id gets an error object, while a missing privilege or an unknown package
            // gets a null result. The client has to handle both shapes.
            if (string.IsNullOrEmpty(packageId))
            {
                return Json(new { Error = TenantResource.e_InvalidRequest });
            }

            if (!UserIdentity.HasPrivilege("View_PricePlan"))
            {
                return Json(null);
            }

            try
            {
                var package = LicenseProxy.GetPackageDetailsByPackageId(packageId);
                if (package == null)
                {
                    return Json(null);
                }
                // The plans are looked up under the tenant that owns the package, and no entry is
                // preselected. The list starts with the same placeholder as the form list.
                Dictionary<Guid, PricePlan> pricePlans = BillingPlanProxy.GetPricePlansByPackageId(Guid.Parse(packageId), Guid.Parse(package.TenantId));
                var pricePlanList = new List<SelectListItem>();
                pricePlanList.Add(new SelectListItem { Text = "--Choose a plan--", Value = "" });
                if (pricePlans != null)
                {
                    foreach (var pricePlan in pricePlans.Values)
                    {
                        pricePlanList.Add(new SelectListItem { Text = pricePlan.Name, Value = pricePlan.Id.ToString() });
                    }
                }
                // Json without JsonRequestBehavior.AllowGet is refused by MVC for GET requests, so
                // callers must POST.
                return Json(pricePlanList);
            }
            catch (LicenseException licEx)
            {
                ExceptionService.HandleException(licEx, DefaultPolicy);
                return Json(new { Error = licEx.Message });
            }
            catch (BillingException blEx)
            {
                ExceptionService.HandleException(blEx, DefaultPolicy);
                return Json(new { Error = blEx.Message });
            }
            catch (UnauthorizedAccessException uae)
            {
                ExceptionService.HandleException(uae, DefaultPolicy);
                return Json(new { Error = uae.Message });
            }
        }

        /// <summary>
        /// Activates self registered tenant
        /// </summary>
        /// <param name="tenantId">The tenant Id</param>
        /// <returns>Redirect to tenantlist</returns>
        public ActionResult ActivateSelfRegisteredTenant(string tenantId)
        {
            // An empty id records a TempData error, but the action then carries on, because
            // ModelState is not touched.
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                TempData["Error"] = TenantResource.e_InvalidRequest;
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // The tenant is looked up within the current tenant's scope. A missing tenant
                    // or license raises an activation error, which the catch below turns into a
                    // TempData message.
                    Tenant tenantDetails = TenantProxy.GetTenantDetailsByTenantId(tenantId, TenantId);
                    TenantLicense tenantLicense = LicenseProxy.GetTenantLicense(tenantId);

                    //// Checks whether the given tenant and tenant license for the specified tenant id is valid.
                    if (tenantDetails == null || tenantLicense == null)
                    {
                        throw new TenantActivationException(TenantResource.e_InvalidAccount);
                    }

                    //// Checks whether the given tenant is already approved for the specified tenant id.
                    if (tenantDetails.TenantDetails.ApprovalStatus == "Approved")
                    {
                        throw new TenantActivationException(TenantResource.e_AccountActivated);
                    }

                    // Updates the approval status and the license details
                    NorbeVex.ServiceProxies.TenantManagement.TenantProxy.UpdateApprovalStatus(tenantId, "Approved");
                    PackageDetails packageDetails = LicenseProxy.GetPackageDetailsByPackageId(tenantLicense.PackageId);
                    // The license and trial restart from the moment of activation. For example,
                    // with ExpiryDays 14, the trial ends 14 days after now. With ExpiryDays 0, any
                    // existing TrialEndDate is kept.
                    tenantLicense.ValidityStart = DateTime.Now;
                    if (packageDetails.ExpiryDays > 0)
                    {
                        tenantLicense.TrialEndDate = tenantLicense.ValidityStart.AddDays(packageDetails.ExpiryDays);
                    }

                    if (packageDetails.IsEvaluation)
                    {
                        // An evaluation package expires when its trial does, so the validity end
                        // copies TrialEndDate, whatever value it holds.
                        tenantLicense.ValidityEnd = tenantLicense.TrialEndDate;
                    }

                    LicenseProxy.UpdateTenantLicense(tenantLicense);

                    // TempData is used because the message must survive the redirect below.
                    TempData["Message"] = string.Format(CultureInfo.InvariantCulture, TenantResource.s_Activate, tenantDetails.TenantDetails.TenantName);
                }
                catch (Exception e)
                {
                    ExceptionService.HandleException(e, DefaultPolicy);
                    TempData["Error"] = e.Message;
                }
            }

            // Every path, success or failure, ends on the tenant list.
            return RedirectToAction("TenantList");
        }

        public ActionResult ManageTenantApproval()
        {
            // Puts the child tenants awaiting approval into ViewData before the full view renders.
            GetAllSkipLevelChildTenants();
            return View();
        }

        /// <summary>
        /// Returns the partial approval view, so a page can swap in the refreshed list in place.
        /// </summary>
        public ActionResult ApproveTenant(string tenantId)
        {
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                ModelState.AddModelError("Error", TenantResource.e_InvalidRequest);
            }

            if (ModelState.IsValid)
            {
                try
                {
                    NorbeVex.ServiceProxies.TenantManagement.TenantProxy.UpdateApprovalStatus(tenantId, "Approved");
                    // The success text is stored as a ModelState entry under "Success" so the
                    // partial view can show it the same way it shows errors.
                    ModelState.AddModelError("Success", "Tenant approved successfully!");
                }
                catch (Exception e)
                {
                    ExceptionService.HandleException(e, DefaultPolicy);
                    ModelState.AddModelError("Error", e.Message);
                }

                // Reloads the list after the status change so the partial shows the current
                // statuses.
                GetAllSkipLevelChildTenants();
            }

            return PartialView("PartialManageTenantApproval");
        }

        /// <summary>
        /// redirect picks how the result is reported: TempData and a redirect to the tenant list,
        /// or ModelState and the refreshed approval partial.
        /// </summary>
        public ActionResult RejectTenant(string tenantId, bool redirect = false)
        {
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                ModelState.AddModelError("Error", TenantResource.e_InvalidRequest);
            }

            if (ModelState.IsValid)
            {
                try
                {
                    NorbeVex.ServiceProxies.TenantManagement.TenantProxy.UpdateApprovalStatus(tenantId, "Rejected");
                    if (redirect)
                        TempData["Success"] = "Tenant rejected successfully!";
                    else
                        ModelState.AddModelError("Success", "Tenant rejected successfully!");
                }
                catch (Exception e)
                {
                    ExceptionService.HandleException(e, DefaultPolicy);
                    if (redirect)
                        TempData["Error"] = e.Message;
                    else
                        ModelState.AddModelError("Error", e.Message);
                }
                // The list is reloaded only for the partial. The redirect target loads its own
                // data.
                if (!redirect)
                    GetAllSkipLevelChildTenants();
            }

            if (redirect)
            {
                return RedirectToAction("TenantList");
            }
            else
                return PartialView("PartialManageTenantApproval");
        }

        /// <summary>
        /// Retrieving all the child tenant details
        /// </summary>
        private void GetAllSkipLevelChildTenants()
        {
            try
            {
                // Reads every descendant of the logged-in user's tenant, not just direct children.
                Dictionary<string, TenantDetails> tenantList = TenantRelationProxy.GetAllSkipLevelChildTenants(UserIdentity.TenantID);
                // ViewData["TenantList"] is left unset when nothing is found, so the views must
                // handle it being absent.
                if (tenantList != null && tenantList.Count > 0)
                {
                    ViewData["TenantList"] = tenantList.Values.ToList();
                }
            }
            catch (Exception e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);
                // Load failures are recorded in ModelState rather than thrown, so the calling
                // action still renders its view.
                ModelState.AddModelError("Error", e.Message);
            }
        }
    }
}
