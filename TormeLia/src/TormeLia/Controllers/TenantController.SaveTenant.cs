/*
 * Handles the posted add-or-edit tenant form. It binds the form into tenant and license models,
 * validates them, and then takes one of two paths. A new tenant is provisioned, optionally with
 * its own connection string, external authentication clients and initial billing. An existing
 * tenant is updated after an access check, and billing is regenerated when a license change is
 * detected. ModelState is the shared signal: validation and every catch block add errors to it,
 * and only a valid state reaches the save and redirect. Otherwise control falls through to reload
 * the form's lists and redisplay the view with the posted data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Globalization;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Transactions;
using System.Security;
using System.Threading.Tasks;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceProxies.SettingsManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using TormeLia;
using NorbeVex.View;
using NorbeVex.Library.Exceptions;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVexWebClient.Services;
using NorbeVex.Library.Encryption;
using Resources;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceContracts.Providers;
using NorbeVexWebClient.Models;
using NorbeVex.Library.Helpers;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceProxies;
using System.Collections;

namespace TormeLia.Controllers
{
	public partial class TenantController : CelloController
	{

        /// <summary>
        /// Runs only after a tenant has been provisioned, because every step needs the new tenant
        /// code. It first runs the post-processor insert, then stores provider-specific
        /// authentication settings as tenant settings, and finally records the admin user's login
        /// provider. The two dictionaries are filled only when external authentication is enabled,
        /// which is the only case in which the caller invokes this.
        /// </summary>
        private static async Task ManageTenantClients(Tenant tenant, string tenantCode, Dictionary<string, string> providers,
            string tenantProvider, Dictionary<string, string> authenticationTypes, string authType, string ldapUri)
        {
            await new TenantPostProcessor().DoPostProcessorInsert(tenantCode, tenant.TenantDetails, tenant);

            // Tenant settings are written only when the chosen provider is one of the known
            // authentication providers.
            if (providers.ContainsKey(tenantProvider) && !String.IsNullOrEmpty(tenantProvider))
            {
                var authSettings = NorbeVexWebClient.Models.Helpers.ApplyTenantAuthSettings(tenantProvider, authType, ldapUri);

                // A null or empty settings map means the provider needs no extra settings, so no
                // update is sent.
                if (authSettings != null && authSettings.Count > 0)
                    TenantSettingsProxy.UpdateTenantSettings(new TenantSetting
                    {
                        TenantID = tenantCode,
                        Setting = new Settings { Attributes = authSettings }
                    });
            }
            // The admin's LoginProvider user setting is stored only when the chosen type appears
            // in the type map of the selected provider; AddedBy is the user performing the save.
            if (authenticationTypes.ContainsKey(authType))
            {
                UserSettingsProxy.UpdateUserSettings(new UserSettings()
                {
                    AddedBy = UserIdentity.UserId,
                    Setting = new Settings { Attributes = new Dictionary<string, string> { { "LoginProvider", authType } } },
                    UserId = tenant.TenantAdminUserdetail.Identifier
                });
            }
        }

        /// <summary>
        /// A single action serves both add and edit: an empty Tenant.Identifier in the form selects
        /// add mode, any other value selects edit mode.
        /// </summary>
        [TenantFilter(AllowTenant = true, HasPage = false)]
        public async Task<ActionResult> Tenant(FormCollection formCollection, List<TenantTaxRate> tenantTaxRate)
        {
            Tenant tenant = null;
            TenantDetails parentTenant = null;
            TaxRate taxRate = new TaxRate();
            TenantLicense tenantLicense = null;
            TenantLicense oldTenantLicense = null;
            // An empty code means add mode. After provisioning, this variable is overwritten with
            // the new code so later steps can use it.
            string strTenantCode = formCollection["Tenant.Identifier"] ?? string.Empty;
            // Defaults to the current tenant, which becomes the parent of a new tenant; in edit
            // mode it is replaced with the stored parent.
            string strParentTenantId = this.TenantId;
            // Optional per-tenant database connection string; when absent, the plain provisioning
            // call is used.
            string userConnectionString = formCollection["UserConnectionString"];
            bool isIsvOrReseller = false;
            try
            {
            // In add mode with external authentication, identity setup prepares the provider and
            // type choices for the view; in every other case both are fixed to CelloOpenId.
            if (string.IsNullOrEmpty(strTenantCode) && ConfigHelper.EnableExternalAuthentication)
            {
                Helpers identityHelper = new Helpers();
                identityHelper.IdentitySetup(this, formCollection["TenantIdProvider"], formCollection["UserAuthenticationType"], formCollection["OnPremiseServerUri"]);
            }
            else
            {
                ViewBag.Provider = "CelloOpenId";
                ViewBag.AuthenticationType = "CelloOpenId";
            }
            // if it is a new tenant, the type field is required.
            if (string.IsNullOrEmpty(strTenantCode) && ConfigHelper.EnableExternalAuthentication
                && String.IsNullOrEmpty(formCollection["UserAuthenticationType"]))
            {
                // The empty message only marks the field as invalid; the readable text goes under
                // the shared TenantErrorMessage key.
                this.ModelState.AddModelError("UserAuthenticationType", string.Empty);
                this.ModelState.AddModelError("TenantErrorMessage", "Choose a valid Authentication Type");
            }
            Tenant parentTenantInfo = TenantProxy.GetTenantDetailsByTenantId(this.TenantId, this.TenantId);
            // True when the current tenant carries either of two fixed type IDs. This flag gates
            // tax binding, tax saving and the data partition list.
            isIsvOrReseller = parentTenantInfo.Types != null && parentTenantInfo.Types.Any(x => (x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15" || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"));
            ViewData["IsIsvOrReseller"] = isIsvOrReseller;
            if (!String.IsNullOrEmpty(strTenantCode))
            {
                ViewData["FormMode"] = CurrentFormMode.Edit;
                // Edit mode loads the stored tenant and its parent relation before binding, so
                // fields that were not posted keep their stored values.
                tenant = TenantProxy.GetTenantInfo(strTenantCode);
                parentTenant = TenantRelationProxy.GetParentTenant(strTenantCode);

                if (parentTenant != null)
                {
                    strParentTenantId = parentTenant.TenantCode;
                }

                // The first history entry is taken as the current license. A clone of it is kept
                // before binding so ValidateLicense can compare old and new values; in add mode
                // the old license stays null.
                tenantLicense = LicenseProxy.GetTenantLicenseHistory(strTenantCode).First();

                oldTenantLicense = CelloXmlSerializer.Clone<TenantLicense>(tenantLicense);

                // Ensures an edited tenant always has a parent reference, using the resolved
                // parent code.
                if (tenant != null &&
                    tenant.TenantDetails != null &&
                    tenant.TenantDetails.ParentTenant == null)
                {
                    tenant.TenantDetails.ParentTenant = new TenantDetails { TenantCode = strParentTenantId };
                }
            }
            else
            {
                // For a new tenant, the parent details are the current tenant's, and they later
                // supply the parent data partition.
                parentTenant = parentTenantInfo.TenantDetails;
                ViewData["FormMode"] = CurrentFormMode.Add;

                tenant = new Tenant();
                tenant.TenantDetails.ParentTenant = new TenantDetails { TenantCode = strParentTenantId };
                tenantLicense = new TenantLicense();            
            }

            string[] arrTypes = new string[0];

            if (formCollection["SelectedTenantTypes"] != null && !string.IsNullOrEmpty(formCollection["SelectedTenantTypes"]))
            {
                // The selected types arrive as one comma-separated string, e.g. "a,b" gives two
                // entries. When nothing is selected a model error is added, and Types is later
                // cleared to an empty list.
                arrTypes = formCollection["SelectedTenantTypes"].Split(',');
            }
            else
            {
                ModelState.AddModelError("Tenant.Types", TenantResource.e_ChooseTenantType);
            }

            // TryUpdateModel binds prefixed form fields onto the existing objects rather than new
            // ones, and records binding failures in ModelState instead of throwing.
            TryUpdateModel(tenant, "Tenant");
            TryUpdateModel(tenantLicense, "TenantLicense");
            // The license is tied to the tenant code, which is still empty in add mode until
            // provisioning returns one.
            tenantLicense.TenantId = strTenantCode;

            this.ValidateTenant(tenant.TenantDetails);
            this.ValidateLicense(tenantLicense, oldTenantLicense);

            var onPremiseServerUri = formCollection["OnPremiseServerUri"];
            if (ConfigHelper.EnableExternalAuthentication)
            {
                // The on-premise URI is checked only when external authentication is enabled and a
                // value was supplied.
                if (!string.IsNullOrEmpty(onPremiseServerUri) && !NorbeVex.Library.Util.ValidateURL(onPremiseServerUri))
                {
                    this.ModelState.AddModelError("TenantErrorMessage", string.Empty);
                    this.ModelState.AddModelError("TenantErrorMessage", TenantResource.e_URL);
                }
            }

            // Validate tax
            if (isIsvOrReseller)
            {
                // Tax rows are bound and validated only for ISV or reseller tenants that posted at
                // least one row; otherwise taxRate stays an empty object that is still passed to
                // the view.
                if (tenantTaxRate != null && tenantTaxRate.Count > 0)
                {
                    TryUpdateModel(taxRate, "TaxRate");

                    taxRate.TenantTaxRates = tenantTaxRate;
                    this.ValidateTax(tenantTaxRate);
                }
            }

            this.AddressValidation(tenant);
            this.ContactValidation(tenant);

            if (String.IsNullOrEmpty(strTenantCode))
            {
                // Admin user and membership details are validated only when adding, because
                // editing does not create an admin.
                this.ValidateUserAndMembership(tenant.TenantAdminMembershipdetail, tenant.TenantAdminUserdetail);
            }

            // - Connection string validation and assignment
            if (!string.IsNullOrEmpty(userConnectionString))
            {
                // The custom connection string is checked against the provider of the main
                // NorbeVexConnectionString entry.
                string dbProviderName = ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ProviderName;

                TenantSettingsProxy.ValidateConnectionString(userConnectionString, dbProviderName);

                // The format is connectionstring~provider. To avoid additional method call
                userConnectionString = userConnectionString + "~" + dbProviderName;
            }

            // Types is rebuilt from the posted selection, so any values bound by TryUpdateModel
            // are discarded.
            if (tenant.Types == null)
            {
                tenant.Types = new List<TenantType>();
            }

            tenant.Types.Clear();

            foreach (string strType in arrTypes)
            {
                tenant.Types.Add(new TenantType { ID = strType });
            }
            
                string tenantCode = null;
                string pricePlanId = null;
                string packageId = tenantLicense.PackageId;

                // Receives tenantCode and pricePlanId by reference; the block below depends on
                // which of the two it fills.
                this.ManageTenantDiscountCodes(tenant, tenantLicense, strParentTenantId, ref tenantCode, ref pricePlanId, packageId);

                if (this.ModelState.IsValid)
                {

                    // With no code returned, the license's own price plan is used; when both a
                    // code and a plan come back, that plan overrides the one on the license.
                    if (string.IsNullOrEmpty(tenantCode))
                    {
                        pricePlanId = tenantLicense.PricePlanId;
                    }
                    else if (!string.IsNullOrEmpty(tenantCode) && !string.IsNullOrEmpty(pricePlanId))
                    {
                        tenantLicense.PricePlanId = pricePlanId;
                    }

                    // Default suffix for the success message; it is replaced below for
                    // auto-approved or edited tenants.
                    string msg = TenantResource.m_WaitingForApproval;

                    // Tests the bound tenant's Identifier, not strTenantCode, to choose between
                    // provisioning and updating.
                    if (string.IsNullOrEmpty(tenant.Identifier))
                    {
                        var tenantSetting = TenantSettingsProxy.GetTenantSettings(strParentTenantId);

                        if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null
                            && tenantSetting.Setting.Attributes.ContainsKey("AutoApprovalTenantCreation"))
                        {
                            // The parent's AutoApprovalTenantCreation setting is parsed as "True"
                            // or "False"; a true value switches the message to auto-approved.
                            if (Convert.ToBoolean(tenantSetting.Setting.Attributes["AutoApprovalTenantCreation"], CultureInfo.CurrentCulture))
                            {
                                msg = TenantResource.m_AutoApproved;
                            }
                        }
                        // An external provider other than CelloOpenId gives the admin the
                        // configured default password; otherwise the admin is flagged as a
                        // first-time user.
                        if (ConfigHelper.EnableExternalAuthentication && !formCollection["TenantIdProvider"].Equals(ConfigHelper.CelloOpenIdProvider, StringComparison.OrdinalIgnoreCase))                     
                            tenant.TenantAdminMembershipdetail.Password = ConfigHelper.DefaultUserPassword;
                        else
                            tenant.TenantAdminMembershipdetail.IsFirstTimeUser = true;

                        tenant.TenantAdminUserdetail.CreatedOn = DateTime.Now;
                        tenant.TenantAdminUserdetail.CreatedBy = UserIdentity.UserId;
                        tenant.TenantAdminMembershipdetail.CreationDate = DateTime.Now;

                        var tenantIdentityProvider = formCollection["TenantIdProvider"];
                        string authType = null;
                        Dictionary<string, string> providers = null;
                        Dictionary<string, string> authTypes = null;
                        if (ConfigHelper.EnableExternalAuthentication)
                        {
                            // Both the provider list and the type map are loaded before
                            // provisioning. The indexer throws KeyNotFoundException if the chosen
                            // provider has no entry in the returned types.
                            providers = AuthenticationService.GetAuthenticationProviders();
                            var types = AuthenticationService.GetAuthenticationTypes(tenantIdentityProvider);
                            authTypes = types[tenantIdentityProvider];
                            authType = formCollection["UserAuthenticationType"];
                        }
                        // Provisioning returns the new tenant code, which is stored on the details
                        // and in both locals. The connection-string variant receives the
                        // "connection~provider" value built above.
                        tenant.TenantDetails.TenantCode = tenantCode = string.IsNullOrEmpty(userConnectionString) ?
                            TenantProxy.ProvisionTenant(tenant, tenantLicense) : TenantProxy.ProvisionTenantWithConnString(tenant, tenantLicense, userConnectionString);
                        strTenantCode = tenantCode;
                        if (ConfigHelper.EnableExternalAuthentication)
                        {
                            await ManageTenantClients(tenant, strTenantCode, providers, tenantIdentityProvider,
                                authTypes, authType, onPremiseServerUri);
                        }
                        // The leading space separates this suffix from the success text it is
                        // appended to below.
                        msg = " " + msg;
                        // Initial bill settings
                        InitBillingSettings(tenant, tenantLicense, strTenantCode);
                    }
                    else
                    {
                        // Editing requires the UpdateTenant privilege within the parent tenant's
                        // scope. A denial is thrown here and caught below, where
                        // ViewBag.AccessDenied is set.
                        if (!AccessControlProxy.CheckTenantAccessWithTenantScope(UserIdentity.UserId, PrivilegeConstants.UpdateTenant, strParentTenantId, "Tenant", NorbeVex.Model.FetchType.Self, TenantId))
                        {
                            throw new UnauthorizedAccessException(TenantResource.e_EditAccessDenied);
                        }

                        BillingSetting billingSetting = null;

                        // Reports through the out parameter the billing setting to adjust when the
                        // license changed. ModelState is checked again below so any error added
                        // since the first check blocks the update.
                        bool changed = CheckLicenseUpgrade(tenant, tenantLicense, out billingSetting);

                        if (ModelState.IsValid)
                        {
                            tenant.TenantDetails.TenantCode = tenantCode = TenantProxy.UpdateTenantInfo(tenant, tenantLicense);
                            strTenantCode = tenantCode;
                            msg = string.Empty;
                            if (changed && billingSetting != null)
                            {
                                // When global bill settings apply to prepaid mode, the tenant's
                                // setting is left unchanged, but an invoice is still generated.
                                if (!ConfigHelper.ApplyGlobalBillSettingForPrepaidMode)
                                {
                                    billingSetting.TenantId = Guid.Parse(tenant.TenantDetails.TenantCode);
                                    // Keeps the gap between charge day and start day when moving
                                    // to the new validity start. Example: StartDay 1, ChargeDay 5,
                                    // validity starting on day 10 gives ChargeDay 14 and StartDay
                                    // 10. The arithmetic does not wrap at month end.
                                    billingSetting.ChargeDay = tenantLicense.ValidityStart.Day + (billingSetting.ChargeDay - billingSetting.StartDay);
                                    billingSetting.StartDay = tenantLicense.ValidityStart.Day;
                                    BillingProxy.UpdateBillingSetting(billingSetting);
                                }

                                BillingProxy.GenerateInvoice(Guid.Parse(tenant.TenantDetails.TenantCode));
                            }
                        }
                    }

                    // Manage tax only if tax model is valid
                    if (ModelState.IsValid)
                    {
                        // Add / Update Tax details
                        if (isIsvOrReseller)
                        {
                            if (tenantTaxRate != null && tenantTaxRate.Count > 0)
                            {
                                // Tax is saved only after the tenant save succeeded, using the
                                // stored or newly provisioned code parsed as a Guid.
                                taxRate.TenantId = Guid.Parse(strTenantCode);
                                ProcessTax(taxRate);
                            }
                        }

                        // The message survives the redirect through TempData; the list page is
                        // reached by a relative redirect.
                        TempData["Message"] = TenantResource.s_TenantSaveSuccess + msg;
                        return this.Redirect("TenantList");
                    }  
                }          
            }
            catch (InvalidEmailException e)
            {
                // Each catch block logs through the default policy and maps the exception to a
                // model error; execution then continues to the form reload below.
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", ErrorMessage.e_InvalidEmailId);
            }
            catch (ArgumentException argExp)
            {
                ExceptionService.HandleException(argExp, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", argExp.Message);
            }
            catch (DuplicateTenantCodeException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantCodeExists);
            }
            catch (DuplicateTenantNameException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantNameExists);
            }
            catch (DuplicateURLException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantURLExists);
            }
            catch (DuplicateWebsiteException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantWebsiteExists);
            }
            catch (TenantException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantCreate);
            }
            catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", e.Message);
            }
            catch (DuplicateEmailIDException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_DuplicateTenantAdminEmailId);
            }
            catch (InvalidUserNameException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_UserNameFormate);
            }
            catch (InvalidEmailIDException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_UserNameFormate);
            }
            catch (UnauthorizedAccessException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_Access);
                ViewBag.AccessDenied = true;
            }
            catch (UserConnectionStringException e)
            {
                ExceptionService.HandleException(e, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", e.Message);
            }
            catch (DataException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                // The inner exception's message is shown when there is one, otherwise the
                // DataException's own message.
                string m = exp.InnerException != null ? exp.InnerException.Message : exp.Message;
                ModelState.AddModelError("TenantErrorMessage", m);
            }
            catch (SettingsTemplateException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);

                ModelState.AddModelError("TenantErrorMessage", exp.Message);
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                // Each Data entry is expected to hold a list of strings. Keys are numbered across
                // all entries, e.g. two entries holding 2 and 1 errors give Error1, Error2 and
                // Error3.
                if (exp.Data != null)
                {
                    int errorCount = 1;
                    foreach (DictionaryEntry entry in exp.Data)
                    {
                        foreach (string error in (IEnumerable<string>)entry.Value)
                        {
                            ModelState.AddModelError("Error" + errorCount++, error);
                        }
                    }
                }
            }
            catch(LicenseLimitException licExp)
            {
                ExceptionService.HandleException(licExp, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", Resources.TenantResource.e_UsageLimitExceeded);
            }
			// Empty address and contact objects let the view render those sections even when
			// binding left them null.
			if (tenant != null && tenant.Address == null)
			{
				tenant.Address = new NorbeVex.Model.TenantManagement.Address();
			}

			if (tenant != null && tenant.ContactDetail == null)
			{
				tenant.ContactDetail = new ContactDetails();
			}

            // tenantLicense is still null if an exception occurred before it was loaded or
            // created.
            tenantLicense = tenantLicense ?? new TenantLicense();
            this.LoadCountry(tenant != null && tenant.Address != null && !string.IsNullOrEmpty(tenant.Address.CountryId) ? tenant.Address.CountryId : null);
            // Packages are listed for the parent tenant when adding and for the tenant itself when
            // editing; the last argument marks add mode.
            this.LoadLicensepackages(string.IsNullOrEmpty(strTenantCode) ? strParentTenantId : strTenantCode, tenantLicense.PackageId, string.IsNullOrEmpty(strTenantCode));
            this.LoadTenantLicenseHistory(strTenantCode);
            this.LoadTenantTypes(tenant != null ? tenant.Types : null);
            this.LoadCompanySize(tenant != null ? tenant.TenantDetails.CompanySize : null);
            // Passes the tenant's data partition, the ISV or reseller flag and the parent's
            // partition, any of which may be null.
            this.LoadDataPartitionDetails(tenant == null ? null : tenant.TenantDetails.DataPartitionId, isIsvOrReseller, parentTenant != null ? parentTenant.DataPartitionId : null);
            this.LoadPricePlanList(tenantLicense.PackageId, tenantLicense.PricePlanId);
            ViewData["TaxRate"] = taxRate;
            ViewData["TenantLicense"] = tenantLicense;
            ViewData["UserConnectionString"] = userConnectionString;

            ViewData["TenantDetails"] = tenant; // TempData does not persist this data
            // Redisplays the form with the posted values and the collected ModelState errors.
            return this.View();
        }
    }
}
