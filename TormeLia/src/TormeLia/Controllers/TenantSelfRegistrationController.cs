/*
 * Runs the public sign-up flow in which a new tenant registers itself under the tenant of the
 * current identity, and the emailed link that later activates it. The GET action refuses requests
 * from a host mapped to any tenant other than the product admin tenant, then fills view data with
 * priced license packages and company sizes. The POST action binds the form into a Tenant,
 * validates it into the shared ModelState, resolves the price plan and any discount, and fills
 * defaults such as type, parent, partition, URL, approval status and admin credentials. It then
 * calls CreateTenant, which provisions the tenant and its settings and, in prepaid mode, a billing
 * setting, before optional external-authentication setup runs. Activate decrypts the link key and
 * either hands a waiting prepaid tenant straight to invite logon or activates the tenant through
 * TenantProxy; each failure path re-renders the view with reloaded lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using NorbeVexWebClient.Models;
using NorbeVexWebClient.Services;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Exceptions;
using NorbeVex.PartitionManagement.ServiceProxies;
using NorbeVex.Model;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.MasterData;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Rules.Core;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.MasterData;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceProxies.Configuration;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.MasterData;
using NorbeVex.ServiceProxies.SettingsManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.Services.UserManagement;
using NorbeVex.Library.Helpers;
using NorbeVex.View;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceProxies;

namespace TormeLia.Controllers
{
    public class TenantSelfRegistrationController : CelloController
    {
        /// <summary>
        /// Exception handling policy name passed to ExceptionService.HandleException by every catch
        /// block in this controller.
        /// </summary>
        const string DefaultPolicy = "GlobalExceptionLogger";
        /// <summary>
        /// Read from UserIdentity when the controller instance is created. It becomes the parent
        /// tenant of each registration and the owner used for package, price plan and discount
        /// lookups.
        /// </summary>
        string TenantId = UserIdentity.TenantID;
        string UserId = UserIdentity.UserId;

        /// <summary>
        /// Resolves the request's base URL to a tenant. If that tenant exists and its code is not
        /// the product admin tenant id, the action answers 401, so sign-up is served only on the
        /// product admin's own host or on hosts with no tenant mapping.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Web.Mvc.ActionResult> TenantSelfRegistration()
        {
            string tenantUrl = this.Request.Url.GetBaseUrl();
            if (!String.IsNullOrEmpty(tenantUrl))
            {
                TenantDetails currentTenantDetails = TenantProxy.GetTenantDetailsByURL(tenantUrl);
                // The code comparison ignores case. A null lookup result (no tenant for this URL)
                // still lets the page render.
                if (currentTenantDetails != null && !currentTenantDetails.TenantCode.Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase))
                    return new HttpUnauthorizedResult();
            }
            // An empty Tenant so that the form's bound fields start blank; the POST action puts
            // the bound tenant here when it redisplays.
            ViewData["Tenant"] = new Tenant();
            // Empty selections mean no package and no company size are preselected on first
            // display.
            LoadLicensepackages(TenantId, string.Empty);
            LoadCompanySize(string.Empty, TenantId);
            // The POST action runs the same identity setup, so a redisplayed form gets the same
            // external-authentication data as the first render.
            if (ConfigHelper.EnableExternalAuthentication)
                new Helpers().IdentitySetup(this, null, null, null);
            return View();
        }

        /// <summary>
        /// Returns the default partition id as a string. It returns null both when the service
        /// answers Guid.Empty and when it throws; the exception is logged, not rethrown, so
        /// registration carries on with a null DataPartitionId.
        /// </summary>
        private static string GetDefaultDataPartitionId()
        {
            try
            {
                Guid defaultPartitionGuid = DataPartitionProxy.GetDefaultPartitionId();
                return defaultPartitionGuid == Guid.Empty ? null : defaultPartitionGuid.ToString();
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
            }
            return null;
        }

        private string FormTenantUrl(string companyCode)
        {
            var host = Request.Url.Host;
            var hostParts = host.Split('.');
            // Only a host of exactly three labels loses its first label. Hosts with two or with
            // four or more labels are kept whole, so "example.com" becomes "acme.example.com".
            var fqdn = hostParts.Length == 3 ? hostParts.Skip(1) : hostParts;
            var baseUrl = string.Join(".", fqdn);
            var portSegment = string.Format(CultureInfo.InvariantCulture, "{0}://{1}.{2}", Request.Url.Scheme, companyCode, baseUrl);
            // Ports 80 and 443 are left out whatever the scheme, so http on 443 also gets no port
            // suffix.
            if (Request.Url.Port != 80 && Request.Url.Port != 443)
            {
                portSegment += string.Concat(":", Request.Url.Port);
            }
            // A configured TenantUrlFormat replaces the computed URL entirely. Otherwise any
            // trailing slash is trimmed and exactly one is appended.
            var tenantUrl = ConfigHelper.TenantUrlFormat ?? portSegment.TrimEnd('/') + "/";
            // The company code fills {0} of the configured format, and the whole result, format
            // text included, is lowercased with invariant culture.
            return string.Format(CultureInfo.InvariantCulture, tenantUrl, companyCode).ToLowerInvariant();
        }

        /// <summary>
        /// Signs out any authenticated principal and clears TenantContext, so the success page
        /// after registration is shown with no leftover logon session.
        /// </summary>
        public ActionResult RegistrationSuccess()
        {
            if (System.Threading.Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                FormsAuthentication.SignOut();
                TenantContext.Clear();
            }
            return View();
        }

        /// <summary>
        /// The key arrives URL-encoded and is decrypted with the product admin tenant id. The plain
        /// text must split on '~' into exactly four parts, and the first part is the tenant id. A
        /// null or empty key returns 404.
        /// </summary>
        public ActionResult Activate(string activationKey)
        {
            // Default message for every path that reaches the final view without replacing it,
            // including ActivateTenant returning false.
            string errorMessage = Resources.TenantSelfRegistrationResource.e_InvalidActivationLink;
            {
                if (String.IsNullOrEmpty(activationKey))
                {
                    return HttpNotFound();
                }

                try
                {
                    IPasswordEncrptionService encryptionService = ServiceLocator.Resolve<IPasswordEncrptionService>();
                    String decryptedkey = encryptionService.DecryptPassword(ProductAdminConstants.ProductAdminTenantId, HttpUtility.UrlDecode(activationKey));
                    // The split does not drop empty entries, so "a~~b~c" still counts as four
                    // parts.
                    string[] keyParts = decryptedkey.Split(new char[] { '~' });
                    if (keyParts.Length != 4)
                    {
                        ViewData["ErrorMessage"] = errorMessage;
                        return View();
                    }
                    string tenantId = keyParts[0];

                    // The tenant is looked up under the product admin tenant using the id taken
                    // from the decrypted key.
                    Tenant tenant = TenantProxy.GetTenantDetailsByTenantId(tenantId, ProductAdminConstants.ProductAdminTenantId);
                    if (tenant != null && tenant.TenantDetails != null)
                    {
                        // Only a tenant still waiting for approval gets the prepaid check. Any
                        // other status goes directly to ActivateTenant below.
                        if (tenant.TenantDetails.ApprovalStatus == "WaitingForApproval")
                        {
                            var tenantLicense = LicenseProxy.GetTenantLicense(tenantId);

                            // The check needs a license with a price plan and no trial end date; a
                            // tenant on trial is activated the normal way.
                            if (tenantLicense != null && !String.IsNullOrEmpty(tenantLicense.PricePlanId)
                                && tenantLicense.TrialEndDate.HasValue == false)
                            {
                                // The price plan is read under the product admin tenant; if it
                                // cannot be found the action answers 404.
                                var pp = BillingPlanProxy.GetPricePlan(Guid.Parse(tenantLicense.PricePlanId), Guid.Parse(ProductAdminConstants.ProductAdminTenantId));

                                if (pp == null)
                                {
                                    return HttpNotFound();
                                }
                                // Reads the registering tenant's own billing setting for the
                                // plan's frequency, which is the record CreateTenant adds in
                                // prepaid mode.
                                BillingSetting billing = BillingProxy.GetBillingSetting(pp.BillFrequency, Guid.Parse(tenantId));

                                // For a prepaid tenant the cookie is set and the response is
                                // redirected, its content suppressed and ended, so ActivateTenant
                                // is not called on this path. The returned empty content only
                                // satisfies the return type.
                                if (billing.Mode == BillCycleMode.Prepaid)
                                {
                                    SetSecretPrePaidLogonCookie(tenant.TenantDetails.TenantCodeString);
                                    Response.Redirect(Url.Action("InviteLogOn", "Account", new { id = activationKey, message = "" }, Request.Url.Scheme));
                                    Response.SuppressContent = true;
                                    Response.End();
                                    return Content("");
                                }
                            }
                        }
                        // ActivateTenant receives the key as it arrived, still encrypted. On true
                        // the user goes to invite logon with that same key; on false the flow
                        // falls through to the view with the default message.
                        if (TenantProxy.ActivateTenant(activationKey))
                        {
                            return RedirectToAction("InviteLogOn", "Account", new { id = activationKey, message = "" });
                        }
                    }
                    else
                    {
                        // Reached when the lookup returned no tenant or no tenant details.
                        errorMessage = Resources.TenantSelfRegistrationResource.e_InvalidActivationLink;
                    }
                }
                catch (ArgumentException argEx)
                {
                    ExceptionService.HandleException(argEx, DefaultPolicy);
                    errorMessage = Resources.TenantSelfRegistrationResource.e_ActivateAccount;
                }
                catch (TenantActivationException activationEx)
                {
                    // An activation error whose message contains "Account already activated" is
                    // treated as success and redirected to logon, so reopening a used link still
                    // leads to logon. Any other activation message is shown as it is.
                    ExceptionService.HandleException(activationEx, DefaultPolicy);
                    errorMessage = activationEx.Message;
                    if (errorMessage.Contains("Account already activated"))
                    {
                        return RedirectToAction("InviteLogOn", "Account", new { id = activationKey, message = "" });
                    }
                }
                catch (TenantActivationKeyExpiredException activationKeyExpiredEx)
                {
                    ExceptionService.HandleException(activationKeyExpiredEx, DefaultPolicy);
                    errorMessage = Resources.TenantSelfRegistrationResource.e_ActivationKeyExpired;
                }
                catch (InvalidActivationKeyException invalidActEx)
                {
                    ExceptionService.HandleException(invalidActEx, DefaultPolicy);
                    errorMessage = Resources.TenantSelfRegistrationResource.e_InvalidActivationLink;
                }
                catch (TenantException tenantEx)
                {
                    // Catch clauses are tried in order, so the more specific activation exceptions
                    // above get their own messages before this general tenant clause.
                    ExceptionService.HandleException(tenantEx, DefaultPolicy);
                    errorMessage = Resources.TenantSelfRegistrationResource.e_ExceptionActivateAccount;
                }

                ViewData["ErrorMessage"] = errorMessage;
                return View();
            }
        }

        /// <summary>
        /// Stores the tenant code, encrypted by the Encrypt extension, in the "cello_tpl" cookie.
        /// HttpOnly keeps it out of reach of page script, and with no Expires set it lasts for the
        /// browser session.
        /// </summary>
        private void SetSecretPrePaidLogonCookie(string companyCode)
        {
            Response.Cookies.Add(new HttpCookie("cello_tpl")
            {
                Value = companyCode.Encrypt(null),
                HttpOnly = true
            });
        }

        /// <summary>
        /// Runs after CreateTenant, because it reads the TenantCode that provisioning wrote back
        /// and the admin user's Identifier. It first awaits the tenant post-processor insert. It
        /// then stores the tenant's authentication settings when its provider is a known OAuth
        /// provider, and sets the admin's LoginProvider setting when authType is a known type for
        /// that provider.
        /// </summary>
        private static async System.Threading.Tasks.Task ManageTenantClients(Tenant tenant, Dictionary<string, string> providers, string tenantProvider, Dictionary<string, string> authenticationTypes, string authType, string ldapUri)
        {
            var postProcessStatus = await new TenantPostProcessor().DoPostProcessorInsert(tenant.TenantDetails.TenantCode, tenant.TenantDetails, new Tenant[] { tenant });

            #region Tenant specific Authenticaiton Settings

            // The settings are built again from provider, auth type and LDAP URI, and are written
            // only when at least one attribute results.
            if (providers.ContainsKey(tenantProvider) && !string.IsNullOrEmpty(tenantProvider))
            {
                var attributes = NorbeVexWebClient.Models.Helpers.ApplyTenantAuthSettings(tenantProvider, authType, ldapUri);

                if (attributes != null && attributes.Count > 0)
                    TenantSettingsProxy.UpdateTenantSettings(new TenantSetting
                    {
                        TenantID = tenant.TenantDetails.TenantCode,
                        Setting = new NorbeVex.Model.SettingsManagement.Settings() { Attributes = attributes }
                    });
            }
            // The login provider setting is recorded as added by the current identity's user for
            // the new tenant's admin user.
            if (authenticationTypes.ContainsKey(authType))
            {
                UserSettingsProxy.UpdateUserSettings(new UserSettings
                {
                    AddedBy = UserIdentity.UserId,
                    Setting = new NorbeVex.Model.SettingsManagement.Settings
                    {
                        Attributes = new Dictionary<string, string> { { "LoginProvider", authType } }
                    },
                    UserId = tenant.TenantAdminUserdetail.Identifier
                });
            }

            #endregion
        }

        /// <summary>
        /// Provisions the tenant and returns true once all follow-up steps succeed. Each exception
        /// type listed below is logged, turned into a ModelState error for the redisplayed form,
        /// and makes the method return false; other exception types propagate to the caller.
        /// </summary>
        private bool CreateTenant(Tenant tenant, TenantLicense tenantLicense, string discountCode, Dictionary<string, string> tenantSettings = null)
        {
            try
            {
                // The settings template is loaded by a fixed id. A missing template or one with no
                // attributes throws SettingsTemplateException, which is caught below and its
                // message is shown to the user.
                var settingTemplate = SettingsTemplateProxy.GetSettingsTemplateDetails("6A75E351-76AA-E111-98C8-000000000000");
                if (settingTemplate == null || settingTemplate.Attributes == null || settingTemplate.Attributes.Count < 1)
                {
                    throw new SettingsTemplateException("Invalid Setting Template");
                }

                var userSettingTemplate = new TenantSettingsTemplate
                {
                    SettingsTemplate = settingTemplate,
                    TemplateId = settingTemplate.Id.ToString(),
                    Attributes = settingTemplate.Attributes,
                    CreatedBy = UserIdentity.UserId
                };
                // When the template has an IdProviders attribute and the tenant settings carry
                // one, the template value is replaced by the tenant's choice before provisioning.
                if (userSettingTemplate.Attributes != null && userSettingTemplate.Attributes.Count > 0 && userSettingTemplate.Attributes.Any(attr => attr.AttributeId.Equals("IdProviders")) && tenantSettings.ContainsKey("IdProviders"))
                {
                    var provider = userSettingTemplate.Attributes.Where(at => at.AttributeId.Equals("IdProviders")).FirstOrDefault();
                    provider.AttributeValue = tenantSettings["IdProviders"];
                }

                // ProvisionTenant returns the new tenant code, which is written back onto the
                // tenant because the billing step and ManageTenantClients read it from there.
                string tenantCode = TenantProxy.ProvisionTenant(tenant, tenantLicense, userSettingTemplate);
                tenant.TenantDetails.TenantCode = tenantCode;

                // The tenant settings are stored only when provisioning returned a code and there
                // is at least one setting.
                if (!string.IsNullOrEmpty(tenantCode) && tenantSettings != null && tenantSettings.Count > 0)
                {
                    TenantSettingsProxy.UpdateTenantSettings(new TenantSetting
                    {
                        TenantID = tenantCode,
                        Setting = new NorbeVex.Model.SettingsManagement.Settings() { Attributes = tenantSettings }
                    });
                }
                //Creates billing setting for pre-paid mode

                if (!ConfigHelper.ApplyGlobalBillSettingForPrepaidMode && !string.IsNullOrEmpty(tenantCode) && !String.IsNullOrEmpty(tenantLicense.PricePlanId))
                {
                    // Runs only when no global prepaid bill setting is applied and a price plan
                    // was chosen. The parent tenant, which is the identity's tenant set in the
                    // POST action, owns the price plan and the reference billing setting.
                    var tenantGuid = Guid.Parse(tenantCode);
                    var productAdmintenantGuid = Guid.Parse(tenant.TenantDetails.ParentTenantId);

                    var pricePlan = BillingPlanProxy.GetPricePlan(Guid.Parse(tenantLicense.PricePlanId), productAdmintenantGuid);

                    var billFrequency = pricePlan.BillFrequency;

                    BillingSetting productAdminBillingSettings = BillingProxy.GetBillingSetting(billFrequency, productAdmintenantGuid);
                    // Only prepaid mode creates a tenant-level billing setting; any other mode
                    // adds nothing here.
                    if (productAdminBillingSettings.Mode == BillCycleMode.Prepaid)
                    {
                        // The cycle starts on the trial end day if there is a trial, else on the
                        // license start day. Example: the parent has StartDay 1 and ChargeDay 5,
                        // and the tenant starts on day 20, so StartDay is 20 and ChargeDay is 20 +
                        // (5 - 1) = 24.
                        int tenantStartDay = tenantLicense.TrialEndDate.HasValue ? tenantLicense.TrialEndDate.Value.Day : tenantLicense.ValidityStart.Day;

                        var tenantPrepaidBillingSettings = new BillingSetting
                        {
                            Id = Guid.Empty,
                            TenantId = tenantGuid,
                            Mode = productAdminBillingSettings.Mode,
                            BillFrequency = billFrequency,
                            ChargeDay = tenantStartDay + (productAdminBillingSettings.ChargeDay - productAdminBillingSettings.StartDay),
                            StartDay = tenantStartDay
                        };

                        BillingProxy.AddBillingSetting(tenantPrepaidBillingSettings);
                    }
                }
                return true;
            }
            catch (NorbeVex.ServiceContracts.TenantManagement.InvalidEmailException emailEx)
            {
                ExceptionService.HandleException(emailEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.ErrorMessage.e_InvalidEmailId);
            }
            catch (ArgumentException argEx)
            {
                ExceptionService.HandleException(argEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_ParameterEmptyOrNull);
            }

            catch (DuplicateTenantCodeException duplicateTCEx)
            {
                ExceptionService.HandleException(duplicateTCEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_TenantCodeExists);
            }

            catch (DuplicateTenantNameException duplicateTNEx)
            {
                ExceptionService.HandleException(duplicateTNEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_TenantNameExists);
            }

            catch (DuplicateWebsiteException duplicateWebEx)
            {
                ExceptionService.HandleException(duplicateWebEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_TenantWebsiteExists);
            }

            catch (TenantException tenantEx)
            {
                ExceptionService.HandleException(tenantEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_TenantCreate);
            }
            catch (DuplicateEmailIDException duplicateEmailEx)
            {
                ExceptionService.HandleException(duplicateEmailEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_DuplicateTenantAdminEmailId);
            }
            catch (UnauthorizedAccessException unaccessEx)
            {
                ExceptionService.HandleException(unaccessEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_Access);
            }
            catch (System.Data.DataException dataEx)
            {
                ExceptionService.HandleException(dataEx, DefaultPolicy);
                // Shows the inner exception's message when there is one, otherwise the outer
                // message.
                string message = dataEx.InnerException != null ? dataEx.InnerException.Message : dataEx.Message;
                ModelState.AddModelError("TenantErrorMessage", message);
            }
            catch (SettingsTemplateException setEx)
            {
                ExceptionService.HandleException(setEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", setEx.Message);
            }
            catch (BusinessRuleException brEx)
            {
                ExceptionService.HandleException(brEx, DefaultPolicy);
                // Each Data entry's value is cast to IEnumerable<string>, and every message gets
                // its own key Error1, Error2 and so on. The counter runs across all entries, so
                // two entries holding two messages and one message produce Error1, Error2 and
                // Error3.
                if (brEx.Data != null)
                {
                    int i = 1;
                    foreach (DictionaryEntry d in brEx.Data)
                    {
                        foreach (var s in (IEnumerable<string>)d.Value)
                        {
                            ModelState.AddModelError("Error" + i++, s);
                        }
                    }
                }
            }
            // Reached only after one of the handled exceptions; the errors are already in
            // ModelState for the view.
            return false;
        }

        /// <summary>
        /// Puts a placeholder with an empty id first, then every country, and preselects
        /// selectedId. A MasterDataException is logged and reported as a form error instead of
        /// failing the request.
        /// </summary>
        private void LoadCountry(string selectedId)
        {
            try
            {
                List<Country> countries = CountryProxy.GetAllCountry();
                Country selDefault = new Country { CountryId = "", Name = "--Select Country--" };
                countries.Insert(0, selDefault);
                ViewData["Address.CountryId"] = new SelectList(countries, "CountryId", "Name", selectedId);
            }
            catch (MasterDataException masterEx)
            {
                ExceptionService.HandleException(masterEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_CountryLoaded);
            }
        }

        /// <summary>
        /// Builds the package list for the form from the identity's tenant. Packages are kept only
        /// when their id is an active item of a fixed pickup list and at least one price plan
        /// exists for them, and they are ordered by the price of their first plan.
        /// </summary>
        private void LoadLicensepackages(string tenantId, string selectedPackageId)
        {
            string ProductAdminTenantId = UserIdentity.TenantID;

            var lp = LicenseProxy.GetAllLicensePackage(ProductAdminTenantId);
            // A null pickup list becomes empty, which then filters out every package.
            var pickupItems = PickupListProxy.GetAllPickupListValues("450f9b19-c3b0-e211-87c3-000c29f3404b", ProductAdminTenantId) ?? new List<PickupListValue>();
            var pkgPricePlan = new Dictionary<string, List<PricePlan>>();

            if (lp != null && lp.Count > 0)
            {
                var pickupIds = pickupItems.Where(x => x.Status == true).Select(x => x.ItemId);
                lp = lp.Where(x => pickupIds.Contains(x.LicensepackageId)).ToList();

                var pkgs = new Dictionary<string, List<PricePlan>>();
                foreach (var l in lp)
                {
                    // Package ids and the tenant id go through Guid.Parse, so an id that is not a
                    // GUID throws here.
                    var pricePlans = BillingPlanProxy.GetPricePlansByPackageId(Guid.Parse(l.LicensepackageId), Guid.Parse(ProductAdminTenantId));
                    if (pricePlans != null && pricePlans.Count > 0)
                    {
                        pkgs.Add(l.LicensepackageId, pricePlans.Values.ToList());
                    }
                }

                // Sorts ascending by the first plan's price. Example: package A with first plan 20
                // and package B with first plan 10 gives B before A. Packages without plans were
                // never added, so the fallback of 0 does not come into play for them.
                pkgPricePlan = pkgs.OrderBy(pp => !(pp.Value == null || pp.Value.Count <= 0) ? pp.Value[0].Price : 0).ToDictionary(t => t.Key, t => t.Value);
                // PackagePricePlans is set only when the package service returned packages;
                // otherwise the ViewBag entry is left unset.
                ViewBag.PackagePricePlans = pkgPricePlan;
            }

            // A selected package that is missing from the filtered list, for example one whose
            // pickup item is inactive, is fetched by id and appended to lp.
            if (!string.IsNullOrEmpty(selectedPackageId))
            {
                // lp is still null here when the package service returned null.
                if (lp == null) lp = new List<LicensePackage>();
                if (lp.Where(x => x.LicensepackageId.Equals(selectedPackageId, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() == null)
                {
                    var locked_package = LicenseProxy.GetPackageDetailsByPackageId(selectedPackageId);

                    if (locked_package != null)
                    {
                        lp.Add(new LicensePackage
                        {
                            LicensepackageId = selectedPackageId,
                            Name = locked_package.PackageName,
                            Description = locked_package.PackageDescription,
                            IntegrateForBilling = locked_package.IntegrateForBilling,
                            IsEvaluation = locked_package.IsEvaluation,
                            TenantId = locked_package.TenantId
                        });
                    }
                }
            }

            // Only packages that have a key in pkgPricePlan are copied, and they keep that
            // dictionary's price order.
            List<LicensePackage> orderedListLicensePackage = new List<LicensePackage>();
            if (pkgPricePlan != null && pkgPricePlan.Count > 0)
            {
                foreach (var pricedPkg in pkgPricePlan)
                {
                    var ap = lp.Where(t => t.LicensepackageId == pricedPkg.Key).FirstOrDefault();
                    if (ap != null)
                    {
                        orderedListLicensePackage.Add(ap);
                    }
                }
            }

            ViewBag.AvailablePackages = orderedListLicensePackage;
        }

        /// <summary>
        /// Builds the company size dropdown with "-1" as the placeholder key, which
        /// ValidateTenantDetails turns back into null. Dictionary.Add throws ArgumentException if
        /// the pickup list has the same item id twice.
        /// </summary>
        private void LoadCompanySize(string companySize, string tenantId)
        {
            List<PickupListValue> pickuplist = PickupListProxy.GetAllPickupListValues("4405b143-ba1e-4554-8b32-fe31bab8d5ba", tenantId);
            var companySizeDetails = new Dictionary<string, string>();
            companySizeDetails.Add("-1", "-Select-");
            if (pickuplist != null && pickuplist.Count > 0)
            {
                pickuplist.ForEach(x => companySizeDetails.Add(x.ItemId, x.ItemName));
            }
            ViewData["CompanySize"] = new SelectList(companySizeDetails, "Key", "Value", companySize);
        }

        /// <summary>
        /// Validates the posted registration and re-renders on any error. It provisions only when
        /// ModelState is valid, then redirects to the success page.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<System.Web.Mvc.ActionResult> TenantSelfRegistration(FormCollection formCollection)
        {
            Tenant tenant = new NorbeVex.Model.TenantManagement.Tenant();
            if (NorbeVex.Library.Helpers.ConfigHelper.EnableExternalAuthentication) new Helpers().IdentitySetup(this, null, null, null);
            // Binds the form fields prefixed "Tenant" into the model. MVC's UpdateModel throws
            // InvalidOperationException if binding leaves the model invalid.
            UpdateModel(tenant, "Tenant");
            var packageId = formCollection["PackageId"];
            var pricePlan = formCollection["PricePlanId"];
            var membershipId = formCollection["MembershipId"];
            var discountCode = formCollection["DiscountCode"];
            var billingFrequency = formCollection["billingFrequency"];
            // A missing billingFrequency field makes Enum.Parse throw ArgumentNullException, and
            // an unknown name throws ArgumentException; neither is caught in this action.
            var billFrequency = (BillFrequency)Enum.Parse(typeof(BillFrequency), billingFrequency);

            // The selections are echoed into view data so a redisplayed form keeps them.
            ViewData["PackageId"] = packageId;
            ViewData["PricePlanId"] = pricePlan;
            ViewBag.MembershipId = membershipId;
            ViewBag.DiscountCode = discountCode;

            // A blank or whitespace-only package id marks the package field and adds the summary
            // message.
            if (string.IsNullOrEmpty(packageId) || string.IsNullOrEmpty(packageId.Trim()))
            {
                ModelState.AddModelError("LicensePackage", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_Package);
            }

            // Adds errors to ModelState and does not stop the action; all checks run before the
            // single IsValid test below.
            ValidateTenant(tenant);

            string TenantIdProvider = formCollection["TenantIdProvider"];
            var authType = formCollection["UserAuthenticationType"];
            var ldapUri = formCollection["OnPremiseServerUri"];

            // Set Default Provider Type, if not available
            if (string.IsNullOrEmpty(TenantIdProvider)) TenantIdProvider = NorbeVex.Library.Helpers.ConfigHelper.CelloOpenIdProvider;
            // The defaults come from configuration: the built-in OpenId provider and the
            // "CelloAuthentication" app setting.
            if (string.IsNullOrEmpty(authType)) authType = System.Configuration.ConfigurationManager.AppSettings["CelloAuthentication"];

            ViewBag.OnPremiseLDAPUri = ldapUri;
            // The LDAP URI is optional, but a value that is present must pass Util.ValidateURL.
            if (!string.IsNullOrEmpty(ldapUri) && !Util.ValidateURL(ldapUri))
            {
                ModelState.AddModelError("TenantErrorMessage", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_URL);
            }

            #region ConfigureTenantParameters

            // These settings travel to CreateTenant, where the IdProviders value overrides the
            // template and all of them are stored for the new tenant.
            var tenantSettings = Helpers.ApplyTenantAuthSettings(TenantIdProvider, authType, ldapUri);

            #endregion
            string discountedPricePlanId = null;
            try
            {
                // Any exception from the discount lookup is reported as an invalid discount code
                // rather than failing the request.
                discountedPricePlanId = TormeLia.Models.TenantExtensions.GetDiscountedPricePlanId(discountCode, packageId, TenantId, billFrequency);
            }
            catch (Exception)
            {
                ModelState.AddModelError("DiscountCode", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_InvalidDiscountCode);
            }

            // A discount code entered for a package that resolves to no discounted plan is also
            // reported as invalid.
            if (!string.IsNullOrEmpty(discountCode) && !string.IsNullOrEmpty(packageId) && string.IsNullOrEmpty(discountedPricePlanId))
            {
                ModelState.AddModelError("DiscountCode", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_InvalidDiscountCode);
            }

            // The chosen plan is checked against the package only when no discounted plan replaces
            // it; a plan from another package marks the form invalid.
            if (string.IsNullOrEmpty(discountedPricePlanId) && !string.IsNullOrEmpty(pricePlan) && !string.IsNullOrEmpty(packageId)
                && !string.IsNullOrEmpty(packageId.Trim()) && !IsPricePlanOfPackage(packageId, pricePlan))
            {
                ModelState.AddModelError("PricePlanId", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_Package);
            }

            // Every earlier check feeds this single test. On failure the lists are reloaded with
            // the selected package and size so the view can redisplay the bound tenant.
            if (!ModelState.IsValid)
            {
                LoadLicensepackages(TenantId, packageId);
                LoadCompanySize(tenant.TenantDetails.CompanySize, TenantId);
                ViewData["Tenant"] = tenant;
                return View();
            }

            // The address is dropped, and the tenant gets exactly one type with a fixed id.
            tenant.Address = null;
            tenant.Types = new List<TenantType>
            {
                new TenantType
                {
                    ID = "1056db3b-a45d-414b-8dff-4c9833a9988e"
                },
            };

            // The identity's tenant becomes the parent, and CreateTenant later reads it as the
            // owner of the price plan and the reference billing setting.
            tenant.TenantDetails.ParentTenantId = TenantId;
            tenant.TenantDetails.IsSelfRegistered = true;
            tenant.TenantDetails.EnableAutoDebit = true;
            // Null when no default partition exists or its lookup failed.
            tenant.TenantDetails.DataPartitionId = GetDefaultDataPartitionId();
            if (ConfigHelper.AssignSelfRegistrationURL)
            {
                // With this setting the URL is derived from the tenant code, which
                // ValidateTenantDetails has already required to be alphanumeric.
                tenant.TenantDetails.URL = FormTenantUrl(tenant.TenantDetails.TenantCodeString);
            }
            tenant.TenantAdminUserdetail.FirstName = tenant.ContactDetail.FirstName;
            tenant.TenantAdminUserdetail.LastName = tenant.ContactDetail.LastName;
            tenant.TenantAdminMembershipdetail.EmailId = tenant.ContactDetail.Email;
            if (ConfigHelper.EnableUserNameInTenantRegistration) tenant.TenantAdminMembershipdetail.UserName = tenant.TenantAdminMembershipdetail.UserName;
            // In activation-link mode the user name defaults to the email. The admin gets a
            // generated password under the built-in OpenId provider and the configured default
            // password otherwise. The tenant waits for approval, which Activate checks. Without
            // this mode the tenant is approved at once and keeps the credentials validated in
            // ValidateTenant.
            if (ConfigHelper.SendTenantActivationLink)
            {
                if (string.IsNullOrEmpty(tenant.TenantAdminMembershipdetail.UserName))
                    tenant.TenantAdminMembershipdetail.UserName = tenant.ContactDetail.Email;

                tenant.TenantDetails.ParentTenantId = TenantId;
                if (TenantIdProvider.Equals(ConfigHelper.CelloOpenIdProvider, StringComparison.OrdinalIgnoreCase))
                {
                    tenant.TenantAdminMembershipdetail.Password = new PasswordGenerator().GeneratePassword();
                }
                else
                {
                    tenant.TenantAdminMembershipdetail.Password = ConfigHelper.DefaultUserPassword;
                }

                // Only the built-in OpenId provider marks the admin as a first-time user.
                tenant.TenantAdminMembershipdetail.IsFirstTimeUser = TenantIdProvider.Equals(ConfigHelper.CelloOpenIdProvider, StringComparison.OrdinalIgnoreCase);

                tenant.TenantDetails.ApprovalStatus = "WaitingForApproval";
            }
            else
            {
                tenant.TenantDetails.ApprovalStatus = "Approved";
            }

            // A discounted plan takes precedence over the plan picked on the form. ValidityStart
            // is local time, and CreateTenant uses its day as the prepaid start day when there is
            // no trial.
            var tenantLicense = new TenantLicense
            {
                PackageId = packageId,
                PricePlanId = string.IsNullOrEmpty(discountedPricePlanId) ? pricePlan : discountedPricePlanId,
                ValidityStart = DateTime.Now
            };

            // On failure CreateTenant has already put its error into ModelState, and the form is
            // redisplayed just as for a validation failure.
            if (!CreateTenant(tenant, tenantLicense, discountCode, tenantSettings))
            {
                LoadLicensepackages(TenantId, packageId);
                LoadCompanySize(tenant.TenantDetails.CompanySize, TenantId);
                ViewData["Tenant"] = tenant;
                return View();
            }
            // External-authentication clients are set up only after provisioning, since they need
            // the new tenant code and the admin user id.
            if (ConfigHelper.EnableExternalAuthentication)
            {
                var oauthProviders = AuthenticationService.GetAuthenticationProviders();
                var socialProviders = AuthenticationService.GetAuthenticationTypes(TenantIdProvider);
                var authenticationTypes = socialProviders[TenantIdProvider];

                await ManageTenantClients(tenant, oauthProviders, TenantIdProvider, authenticationTypes, authType, ldapUri);
            }
            // Redirecting rather than rendering keeps a browser refresh from posting the
            // registration again; the target page also signs out any session.
            return RedirectToAction("RegistrationSuccess");
        }

        /// <summary>
        /// Returns false unless both trimmed ids parse as GUIDs. Plan keys are parsed and compared
        /// as GUIDs, so a key written in upper case or in braces still matches the same plan id.
        /// </summary>
        private bool IsPricePlanOfPackage(string packageId, string pricePlanId)
        {
            Guid packageGuid, planGuid;
            if (!Guid.TryParse(packageId.Trim(), out packageGuid) || !Guid.TryParse(pricePlanId.Trim(), out planGuid))
                return false;

            // Price plans are looked up under the identity's tenant, the same owner
            // LoadLicensepackages uses.
            var pricePlans = BillingPlanProxy.GetPricePlansByPackageId(packageGuid, Guid.Parse(TenantId));
            return pricePlans != null && pricePlans.Keys.Any(k =>
            {
                Guid keyGuid;
                return Guid.TryParse(k.ToString(), out keyGuid) && keyGuid == planGuid;
            });
        }

        /// <summary>
        /// Runs the detail and contact checks, and checks admin credentials only when no activation
        /// link is sent, because that mode generates them. Each credential field reports only its
        /// first failing rule.
        /// </summary>
        private void ValidateTenant(Tenant tenant)
        {
            ValidateTenantDetails(tenant.TenantDetails);
            ValidateContactDetails(tenant.ContactDetail);
            if (!ConfigHelper.SendTenantActivationLink)
            {
                if (string.IsNullOrWhiteSpace(tenant.TenantAdminMembershipdetail.UserName))
                {
                    ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.UserName", Resources.TenantSelfRegistrationResource.e_UserNameMandatory);
                }
                else if (!Util.ValidateIdentifier(tenant.TenantAdminMembershipdetail.UserName))
                {
                    ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.UserName", Resources.TenantSelfRegistrationResource.e_UserNameInvalid);
                }
                else if (tenant.TenantAdminMembershipdetail.UserName.Length < 4)
                {
                    ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.UserName", Resources.TenantSelfRegistrationResource.e_UserNameLength);
                }

                // The confirmation comes straight from the raw form because it is not part of the
                // bound model.
                var cpwd = Request.Form["ConfirmPassword"];
                if (string.IsNullOrWhiteSpace(tenant.TenantAdminMembershipdetail.Password))
                {
                    ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.Password", Resources.TenantSelfRegistrationResource.e_PasswordMandatory);
                }
                else if (tenant.TenantAdminMembershipdetail.Password != cpwd)
                {
                    ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.Password", Resources.TenantSelfRegistrationResource.e_PasswordNotMatch);
                }
                else
                {
                    // The policy check runs only after the password is present and matches its
                    // confirmation, and the service's own message becomes the error.
                    PasswordValidationStatus status = PasswordValidationProxy.IsPasswordValid(tenant.TenantAdminMembershipdetail.Password);
                    if (!status.IsPasswordValid)
                    {
                        ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.Password", status.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Each missing or malformed field adds an empty error under its own key to mark the field
        /// and a message under TenantErrorMessage for the summary. Phone and email are checked
        /// against the patterns passed to the Util validators.
        /// </summary>
        private void ValidateContactDetails(ContactDetails contactDetails)
        {
            if (string.IsNullOrWhiteSpace(contactDetails.FirstName))
            {
                ModelState.AddModelError("Tenant.ContactDetail.FirstName", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_FirstName);
            }
            if (string.IsNullOrWhiteSpace(contactDetails.LastName))
            {
                ModelState.AddModelError("Tenant.ContactDetail.LastName", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_LastName);
            }
            if (string.IsNullOrWhiteSpace(contactDetails.Phone))
            {
                ModelState.AddModelError("Tenant.ContactDetail.Phone", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_Phone);
            }
            else if (!Util.ValidatePhoneNumber(contactDetails.Phone, "\\+(9[976]\\d|8[987530]\\d|6[987]\\d|5[90]\\d|42\\d|3[875]\\d|2[98654321]\\d|9[8543210]|8[6421]|6[6543210]|5[87654321]|4[987654310]|3[9643210]|2[70]|7|1)\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*\\d\\W*(\\d{1,2})$"))
            {
                ModelState.AddModelError("Tenant.ContactDetail.Phone", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantSelfRegistrationResource.e_PhoneNumberInvalid);
            }

            if (string.IsNullOrWhiteSpace(contactDetails.Email))
            {
                ModelState.AddModelError("Tenant.ContactDetail.Email", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_ContactEmail);
            }
            else if (!Util.ValidateEmailId(contactDetails.Email, "^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$"))
            {
                ModelState.AddModelError("Tenant.ContactDetail.Email", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_ContactInvalidEmailId);
            }
            // A blank fax is filled with the phone. This changes the model even when other checks
            // fail, so a redisplayed form shows the copied value.
            if (string.IsNullOrWhiteSpace(contactDetails.Fax))
            {
                contactDetails.Fax = contactDetails.Phone;
            }
        }

        /// <summary>
        /// Requires an alphanumeric tenant code and a tenant name. A blank company size or the "-1"
        /// placeholder becomes null, so no size is sent and a redisplay preselects nothing.
        /// </summary>
        private void ValidateTenantDetails(TenantDetails tenantDetails)
        {
            if (string.IsNullOrWhiteSpace(tenantDetails.TenantCodeString))
            {
                ModelState.AddModelError("Tenant.TenantDetails.TenantCodeString", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_TenantCode);
            }
            else if (!Util.ValidateAlphaNumeric(tenantDetails.TenantCodeString))
            {
                ModelState.AddModelError("Tenant.TenantDetails.TenantCodeString", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_InvalidTenantCode);
            }
            if (string.IsNullOrWhiteSpace(tenantDetails.TenantName))
            {
                ModelState.AddModelError("Tenant.TenantDetails.TenantName", "");
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_TenantName);
            }
            if (string.IsNullOrWhiteSpace(tenantDetails.CompanySize) || tenantDetails.CompanySize.Equals("-1"))
            {
                tenantDetails.CompanySize = null;
            }
        }
    }
}
