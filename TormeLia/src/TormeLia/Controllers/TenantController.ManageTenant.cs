/*
 * Serves the add and edit form for a tenant and saves what that form posts back. The GET action
 * sets up identity-provider display values and picks add or edit mode by whether a tenant id was
 * passed. In edit mode it checks the update privilege within the parent tenant's scope, loads the
 * tenant and its first license-history entry, and then fills the drop-down data. The POST action
 * binds the form and starts registration workflows for a new tenant. It then saves the tenant, its
 * license, properties, capacity packs and logo inside one TransactionScope, and completes that
 * scope only when every step reports success. Any failure, whether a jump or a caught exception,
 * ends at the invalidstate label, which reloads the lists and shows the form again.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using NorbeVex.ServiceContracts.AccessControlManagement;
using System.Collections.Generic;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Model.TenantManagement;
using System.Collections.Specialized;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using System.Transactions;
using TormeLia.Models;
using NorbeVex.Model;
using TormeLia.Controllers;
using System.Linq;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.Billing.Model;
using NorbeVex.Model.UserManagement;
using NorbeVex.Billing.ServiceProxies;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Library.Encryption;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.PartitionManagement.ServiceProxies;
using NorbeVex.View;
using NorbeVexWebClient.Services;
using NorbeVex.AuthServer.Client.Models;
using Newtonsoft.Json;
using Resources;
using System.Collections;
using NorbeVex.Library.Constants;
using NorbeVex.Library.ValidationHandler;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.SettingsManagement;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.Notification.ServiceProxies;
using NorbeVex.WorkFlow.ServiceProxies;
using NorbeVex.Integration.ServiceProxies;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.Model.SettingsManagement;
using System.Globalization;
using System.Threading.Tasks;
namespace TormeLia.Controllers
{
    public partial class TenantController : CelloController
    {
        #region "Manage Tenant"

        /// <summary>
        /// To manage Tenant
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>ActionResult</returns>
        public ActionResult ManageTenant(string tenantId)
        {
            // These locals start empty so that, when a catch block below handles an exception, the
            // list loading after the try still runs with null or default values instead of
            // failing.
            Tenant tenant = null;
            var parentTenantDetails = default(TenantDetails);
            TenantLicense tenantLicense = null;
            var packageId = string.Empty;
            // tenantCode starts as the signed-in tenant's id (the TenantId property, not the
            // tenantId parameter). Edit mode replaces it with the parent tenant's code for the
            // access check. In add mode it is the scope used to load license packages.
            var tenantCode = TenantId;
            var isIsvOrReseller = false;
            try
            {
                // An empty tenantId means a new tenant is being added, so the provider values
                // can't come from that tenant's settings.
                if (string.IsNullOrEmpty(tenantId))
                {
                    // When external authentication is on, the setup is left to IdentitySetup,
                    // called with this controller and three nulls. Otherwise both ViewBag values
                    // are set to the built-in CelloOpenId name.
                    if (ConfigHelper.EnableExternalAuthentication)
                    {
                        NorbeVexWebClient.Models.Helpers modelHelper = new NorbeVexWebClient.Models.Helpers();
                        modelHelper.IdentitySetup(this, null, null, null);
                    }
                    else
                    {
                        ViewBag.Provider = "CelloOpenId";
                        ViewBag.AuthenticationType = "CelloOpenId";
                    }
                }
                else
                {
                    // Get tenant settings for the identity provider
                    TenantSetting tenantSetting = NorbeVex.ServiceProxies.SettingsManagement.TenantSettingsProxy.GetTenantSettings(tenantId);
                    // Both values come from the edited tenant's own settings. A tenant without an
                    // IdProviders entry takes the branch below, which uses the system-wide
                    // provider.
                    string idProvider = tenantSetting.GetValue("IdProviders");
                    string authenticationType = tenantSetting.GetValue("DefaultAuthenticationType");
                    if (string.IsNullOrEmpty(idProvider))
                    {
                        // From system wide settings.
                        idProvider = ConfigHelper.CelloOpenIdProvider;
                        authenticationType = "CelloOpenId";
                        ViewBag.Provider = "CelloOpenId";
                        ViewBag.AuthenticationType = "CelloOpenId";
                    }
                    else if (ConfigHelper.EnableExternalAuthentication)
                    {
                        // Both values are lower-cased before they are used as dictionary keys. A
                        // null authentication type becomes an empty string first, so
                        // ToLowerInvariant is never called on null.
                        idProvider = idProvider.ToLowerInvariant();
                        authenticationType = (authenticationType ?? string.Empty).ToLowerInvariant();

                        // Setting Identity provider names
                        Dictionary<string, string> idProviders = AuthenticationService.GetAuthenticationProviders() ?? new Dictionary<string, string>();
                        // Setting Identity provider authentication types.
                        Dictionary<string, Dictionary<string, string>> authenticationTypes = AuthenticationService.GetAuthenticationTypes(idProvider) ?? new Dictionary<string, Dictionary<string, string>>();
                        // When the provider key is missing from the returned map, the display name
                        // falls back to ConfigHelper.CelloOpenIdProvider. That fallback name is
                        // also the value compared against LDAP below.
                        var idProviderName = idProviders.ContainsKey(idProvider) ? idProviders[idProvider] : ConfigHelper.CelloOpenIdProvider;
                        ViewBag.Provider = idProviderName;

                        // Two lookups are needed here: the provider must have an entry, and that
                        // entry must contain the authentication type. If either lookup misses, the
                        // view gets CelloOpenId.
                        ViewBag.AuthenticationType = authenticationTypes.ContainsKey(idProvider)
                            ? (authenticationTypes[idProvider].ContainsKey(authenticationType) ? authenticationTypes[idProvider][authenticationType] : "CelloOpenId")
                            : "CelloOpenId";
                        // The LDAP check compares the resolved display name, not the raw provider
                        // key, and ignores case.
                        if (string.Equals(idProviderName, "LDAP", StringComparison.OrdinalIgnoreCase))
                        {
                            // Each link in this chain is checked, because the authorization
                            // settings live as a JSON string under one attribute key and may be
                            // absent at any level.
                            if (tenantSetting != null && tenantSetting.Setting != null
                                && tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.Count > 0
                                && tenantSetting.Setting.Attributes.ContainsKey(AuthServerSettingConstants.AuthorizationSettings))
                            {
                                AuthorizationSettings authorizationSettings =
                                    JsonConvert.DeserializeObject<AuthorizationSettings>(
                                        tenantSetting.Setting.Attributes[AuthServerSettingConstants.AuthorizationSettings]);

                                // Only the scheme and authority (the host plus any non-default
                                // port) of the authorization endpoint are passed to the view. The
                                // path and query are dropped.
                                Uri authUri = new Uri(authorizationSettings.AuthorizationEndpointUri);
                                ViewBag.OnPremiseLDAPUri = string.Format(CultureInfo.InvariantCulture, "{0}://{1}", authUri.Scheme, authUri.Authority);
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(authenticationType))
                    {
                        authenticationType = "CelloOpenId";
                    }
                }

                // This looks up the signed-in tenant, not the edited one, because ISV/reseller
                // status is judged for the user doing the editing.
                var tenantDetail = TenantProxy.GetTenantDetailsByTenantId(TenantId, TenantId);
                // The flag is true when any of the signed-in tenant's types has one of the two
                // fixed type IDs. If Types is null, the flag is false.
                isIsvOrReseller = tenantDetail.Types != null && tenantDetail.Types.Any(x => (x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15" || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"));
                ViewData["IsIsvOrReseller"] = isIsvOrReseller;
                // Add mode: the parent is the signed-in tenant, the form starts on the shared
                // database with no connection string, and the license validity starts at the
                // current local time.
                if (string.IsNullOrEmpty(tenantId))
                {
                    parentTenantDetails = tenantDetail.TenantDetails;
                    ViewData["dbType"] = "Shared";
                    ViewData["tenantConnectionString"] = string.Empty;
                    ViewData["FormMode"] = CurrentFormMode.Add;

                    tenant = new Tenant();

                    tenantLicense = new TenantLicense
                    {
                        ValidityStart = DateTime.Now
                    };
                }
                else
                {
                    // Edit mode is set before validation, so a caught exception still renders the
                    // form in edit mode.
                    ViewData["FormMode"] = CurrentFormMode.Edit;
                    // A tenantId that isn't a GUID returns 404 right away. None of the drop-down
                    // lists below are loaded in that case.
                    if (!Guid.TryParse(tenantId, out Guid result))
                    {
                        return HttpNotFound("Tenant not found!");
                    }

                    // The parent's code, when one exists, becomes the scope for the privilege
                    // check. Without a parent, the signed-in tenant's id is used.
                    parentTenantDetails = TenantRelationProxy.GetParentTenant(tenantId);
                    if (parentTenantDetails != null)
                    {
                        tenantCode = parentTenantDetails.TenantCode;
                    }

                    // Failing the UpdateTenant privilege check throws. The
                    // UnauthorizedAccessException catch below then flags the view as access
                    // denied.
                    if (AccessControlProxy.CheckTenantAccessWithTenantScope(UserIdentity.UserId, PrivilegeConstants.UpdateTenant, tenantCode, "Tenant", FetchType.Access, TenantId) == false)
                    {
                        throw new UnauthorizedAccessException(TenantResource.e_EditAccessDenied);
                    }

                    tenant = TenantProxy.GetTenantDetailsByTenantId(tenantId, TenantId);

                    if (tenant == null)
                    {
                        return HttpNotFound("Tenant not found!");
                    }

                    // Empty Address and ContactDetail objects are attached so the edit form has
                    // objects to bind to even when none are stored.
                    if (tenant.Address == null)
                    {
                        tenant.Address = new Address();
                    }

                    if (tenant.ContactDetail == null)
                    {
                        tenant.ContactDetail = new ContactDetails();
                    }

                    // First() needs the license history to have at least one entry. That entry
                    // supplies the package and price plan, which are used both for the price plan
                    // list and for preselecting a package.
                    tenantLicense = LicenseProxy.GetTenantLicenseHistory(tenantId).First();
                    packageId = tenantLicense.PackageId;
                    LoadPricePlanList(tenantLicense.PackageId, tenantLicense.PricePlanId);
                }
            }
            catch (ArgumentException ex)
            {
                // Each catch logs through the default policy and adds a model error under
                // TenantErrorMessage. Execution then carries on into the list loading below, so
                // the form still renders with whatever was loaded before the failure.
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_ParameterEmptyOrNull);
            }
            catch (TenantException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantLoaded);
            }
            catch (LicenseException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantLicense);
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_Access);
                // AccessDenied is set only for this exception, so the view can tell a privilege
                // failure apart from the other errors.
                ViewBag.AccessDenied = true;
            }
            catch (NorbeVex.ServiceContracts.SettingsManagement.SettingsTemplateException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                // Unlike the other catches, this one shows the exception's own message instead of
                // a resource string.
                ModelState.AddModelError("TenantErrorMessage", ex.Message);
            }
            // Load data.
            LoadCountry(tenant != null && tenant.Address != null ? tenant.Address.CountryId : string.Empty);
            // In add mode, packages are loaded for tenantCode (the signed-in tenant) with the add
            // flag set. In edit mode they are loaded for the edited tenant and packageId is
            // preselected.
            LoadLicensepackages(string.IsNullOrEmpty(tenantId) ? tenantCode : tenantId, packageId, string.IsNullOrEmpty(tenantId));
            LoadTenantLicenseHistory(tenantId);
            LoadTenantTypes(tenant == null ? null : tenant.Types);
            // Once tenant is set, its TenantDetails is read here without a null check.
            LoadCompanySize(tenant != null ? tenant.TenantDetails.CompanySize : null);
            // The parent's partition id is passed along so that, for users who are not ISV or
            // reseller, the partition list is cut down to the parent's partition.
            LoadDataPartitionDetails(tenant == null ? null : tenant.TenantDetails.DataPartitionId, isIsvOrReseller, parentTenantDetails != null ? parentTenantDetails.DataPartitionId : null);
            if (isIsvOrReseller)
            {
                // Tax rates are loaded only for ISV or reseller users. For other users the view
                // gets no tax data.
                LoadTaxRate(tenantId);
            }
            // The view reads the tenant and license from ViewData, not from a model argument.
            ViewData["TenantDetails"] = tenant;
            ViewData["TenantLicense"] = tenantLicense;

            return View();
        }

        /// <summary>
        /// Loads the data partition details.
        /// </summary>
        /// <param name="dataPartitionID"></param>
        /// <param name="isIsvOrReseller"></param>
        /// <param name="parentPartitionId"></param>
        private void LoadDataPartitionDetails(string dataPartitionID, bool isIsvOrReseller, string parentPartitionId)
        {
            // This fills the partition drop-down and, when an id is given, the partition name for
            // display. An empty or null result from the proxy gives a single placeholder item
            // instead.
            IDictionary<Guid, DataPartition> dataPartitions = default(IDictionary<Guid, DataPartition>);

            dataPartitions = DataPartitionProxy.GetAllDataPartition();
            if (dataPartitions != null && dataPartitions.Count > 0 && dataPartitions.Values != null && dataPartitions.Values.Count > 0)
            {
                var partitionSource = dataPartitions.Values.ToList();
                if (!string.IsNullOrEmpty(dataPartitionID))
                {
                    // The id is compared as a string, so it must match Guid.ToString formatting
                    // exactly. When no partition matches, the name shown is "No DataPartition".
                    var tempDataPartition = partitionSource.Where(c => c.Id.ToString() == dataPartitionID).FirstOrDefault();
                    ViewData["DataPartitionName"] = tempDataPartition != null ? tempDataPartition.DataPartitionName : "No DataPartition";
                }
                // FirstOrDefault on the Guid projection yields Guid.Empty when no partition is
                // marked default. The default is found before the parent filter below, so it may
                // belong to a partition that filter removes.
                var defaultPartitionSetID = partitionSource.Where(c => c.IsDefault.Equals(true)).Select(c => c.Id).FirstOrDefault();
                // ISV and reseller users see every partition. Other users, when a parent partition
                // is known, see only that single partition. If that partition isn't in the
                // dictionary, the list is empty.
                if (!isIsvOrReseller && !string.IsNullOrEmpty(parentPartitionId))
                {
                    ViewData["ParentPartitionId"] = parentPartitionId;
                    partitionSource = partitionSource.Where(x => x.Id.ToString() == parentPartitionId).ToList();
                }

                // An item is selected if it matches dataPartitionID, ignoring case, or if it is
                // the default. For example, with default A and tenant partition B, both A and B
                // carry Selected = true. The default item's text gets the localized Default
                // suffix.
                var dropDownSource = partitionSource.Select(dpart => new SelectListItem()
                {
                    Value = Convert.ToString(dpart.Id),
                    Text = dpart.IsDefault ? dpart.DataPartitionName + " - " + Resources.CommonResource.Default : dpart.DataPartitionName,
                    Selected = string.Compare(dpart.Id.ToString(), dataPartitionID, true) == 0 || dpart.Id == defaultPartitionSetID
                }).ToList();
                // The ViewData key is the dotted name of the partition field the form posts.
                ViewData["Tenant.TenantDetails.DataPartitionId"] = dropDownSource;

            }
            else
            {
                // This placeholder has an empty value, so a form posted without real partitions
                // sends an empty partition id.
                var dropDownSource1 = new List<SelectListItem>();
                dropDownSource1.Add(new SelectListItem()
                {
                    Text = "--Select a partition--",
                    Value = ""
                });
                ViewData["Tenant.TenantDetails.DataPartitionId"] = dropDownSource1;

            }
        }

        /// <summary>
        /// Gives a new tenant its own prepaid billing setting, copied from the parent's setting for
        /// the same bill frequency. It does nothing when the global prepaid setting applies, when
        /// tenantCode is empty, or when the license has no price plan. tenantCode, ParentTenantId
        /// and PricePlanId must each parse as GUIDs, or Guid.Parse throws.
        /// </summary>
        private static void InitBillingSettings(Tenant tenant, TenantLicense tenantLicense, string tenantCode)
        {
            if (!ConfigHelper.ApplyGlobalBillSettingForPrepaidMode && !string.IsNullOrEmpty(tenantCode) && !string.IsNullOrEmpty(tenantLicense.PricePlanId))
            {
                Guid newTenantId = Guid.Parse(tenantCode);
                var parentTenantId = Guid.Parse(tenant.TenantDetails.ParentTenantId);
                // The price plan is read under the parent tenant, because the plan belongs to the
                // parent's catalogue. Its bill frequency selects which of the parent's billing
                // settings to copy.
                var pricePlan = BillingPlanProxy.GetPricePlan(Guid.Parse(tenantLicense.PricePlanId), parentTenantId);
                var billFrequency = pricePlan.BillFrequency;
                var parentSetting = BillingProxy.GetBillingSetting(billFrequency, parentTenantId);
                // Only a prepaid parent setting is copied. For any other mode, no tenant setting
                // is added.
                if (parentSetting.Mode == BillCycleMode.Prepaid)
                {
                    // The cycle starts on the trial end day when there is a trial, and otherwise
                    // on the validity start day. For example, a trial ending on the 10th gives
                    // startDay 10.
                    var startDay = tenantLicense.TrialEndDate.HasValue ?
                            tenantLicense.TrialEndDate.Value.Day :
                            tenantLicense.ValidityStart.Day;
                    // The parent's gap between start day and charge day is kept. For example, a
                    // parent with StartDay 1 and ChargeDay 5 and a startDay of 10 gives ChargeDay
                    // 14. The sum is not wrapped at the end of the month. Id is Guid.Empty for a
                    // new record.
                    BillingSetting tenantSetting = new BillingSetting()
                    {
                        Id = Guid.Empty,
                        TenantId = newTenantId,
                        Mode = parentSetting.Mode,
                        BillFrequency = billFrequency,
                        ChargeDay = startDay + (parentSetting.ChargeDay - parentSetting.StartDay),
                        StartDay = startDay
                    };
                    BillingProxy.AddBillingSetting(tenantSetting);
                }
            }
        }

        /// <summary>
        /// The address is validated when any of its five core fields has a value, or when any
        /// extended column has one. If no extended columns exist at all, Address is set to null so
        /// nothing is saved. If extended columns exist but all are empty, the address is kept
        /// without validation.
        /// </summary>
        private void AddressValidation(Tenant tenant)
        {
            if (!string.IsNullOrEmpty(tenant.Address.Address1)
               || !string.IsNullOrEmpty(tenant.Address.City)
               || !string.IsNullOrEmpty(tenant.Address.State)
               || !string.IsNullOrEmpty(tenant.Address.CountryId)
               || !string.IsNullOrEmpty(tenant.Address.PostalCode))
            {
                ValidateRegAddress(tenant.Address);
            }
            else
            {
                if (tenant.Address.ExtendedRow != null && tenant.Address.ExtendedRow.ExtendedEntityColumnValues != null && tenant.Address.ExtendedRow.ExtendedEntityColumnValues.Count > 0)
                {
                    foreach (var val in tenant.Address.ExtendedRow.ExtendedEntityColumnValues)
                    {
                        // The loop stops at the first non-empty extended value, so validation runs
                        // at most once.
                        if (!string.IsNullOrEmpty(val.Value.Value))
                        {
                            ValidateRegAddress(tenant.Address);
                            break;
                        }
                    }
                }
                else
                {
                    tenant.Address = null;
                }
            }
        }

        /// <summary>
        /// Follows the same rule as AddressValidation, applied to first name, last name, phone,
        /// email, fax and the extended contact columns. When none of these is set and no extended
        /// columns exist, ContactDetail becomes null.
        /// </summary>
        private void ContactValidation(Tenant tenant)
        {
            if (!string.IsNullOrEmpty(tenant.ContactDetail.FirstName)
               || !string.IsNullOrEmpty(tenant.ContactDetail.LastName)
               || !string.IsNullOrEmpty(tenant.ContactDetail.Phone)
               || !string.IsNullOrEmpty(tenant.ContactDetail.Email)
               || !string.IsNullOrEmpty(tenant.ContactDetail.Fax))
            {
                ValidateContactDetails(tenant.ContactDetail);
            }
            else
            {
                if (tenant.ContactDetail.ExtendedRow != null && tenant.ContactDetail.ExtendedRow.ExtendedEntityColumnValues != null && tenant.ContactDetail.ExtendedRow.ExtendedEntityColumnValues.Count > 0)
                {
                    foreach (var val in tenant.ContactDetail.ExtendedRow.ExtendedEntityColumnValues)
                    {
                        if (!string.IsNullOrEmpty(val.Value.Value))
                        {
                            ValidateContactDetails(tenant.ContactDetail);
                            break;
                        }
                    }
                }
                else
                {
                    tenant.ContactDetail = null;
                }
            }
        }


        /// <summary>
        /// To manage Tenant
        /// </summary>
        /// <param name="formCollection"></param>
        /// <param name="tenantTaxRate"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ActionResult> ManageTenant(FormCollection formCollection, List<TenantTaxRate> tenantTaxRate)
        {
            // The add/edit choice made from the form decides every later branch: which workflows
            // start, whether AddTenant or UpdateTenant runs, and which steps run after commit.
            var addMode = true;

            var idProvider = string.Empty;
            var authenticationType = string.Empty;
            var parentTenantDetails = default(TenantDetails);
            TenantLicense tenantLicense = null;
            Tenant tenant = null;
            // tenantDate is set only in edit mode, and only when the posted billing type differs
            // from the stored one.
            DateTime? tenantDate = null;
            // These lists take the extended property sets from the address and contact. In edit
            // mode they are saved one property at a time inside the transaction.
            var tenantCompanyProp = new List<TenantProperty>();
            var tenantLocalAddressProp = new List<TenantProperty>();
            var tenantFactoryAddressProp = new List<TenantProperty>();
            var contactDetailsProp = new List<TenantProperty>();
            List<string> workflowParameters = new List<string>();
            List<string> workflowParametersTemplate = new List<string>();
            try
            {
                NorbeVex.WorkFlow.ServiceProxies.WorkFlowProxy.CopyManager.WorkFlowCopyService(new List<NorbeVex.Model.UserManagement.User>());
                //workflow
                var workflowManager = new NorbeVex.Services.WorkflowManager.WorkflowManager();
                var proxy = new WorkflowProxy();
                //TenantRegister configuration Started
                #region TenantRegister Signup and license workflow

                var tenantRegWFConfigs = workflowManager.GetTenantRegConfigurations(AppConstants.TENANTREG_SIGNUP);
                var tenantLicenseWFConfigs = workflowManager.GetTenantRegConfigurations(AppConstants.TENANTREG_LICENSE);
                var commonParams = new Dictionary<string, object>();

                #endregion
                // A FormMode value of "2" selects the add path. Any other value, including a
                // missing one, is treated as an edit of the tenant named in the TenantId field.
                if (!string.IsNullOrEmpty(formCollection["FormMode"]) && formCollection["FormMode"] == "2")
                {
                    tenant = new Tenant();
                    tenantLicense = new TenantLicense();

                    BindFormData(formCollection, tenant, tenantLicense, true);

                    // Without a signed-in tenant id, the parent tenant id is used as the code.
                    // Otherwise the code bound from the form is used.
                    var tenantCode = string.IsNullOrEmpty(TenantId) ? tenant.TenantDetails.ParentTenantId : tenant.TenantDetails.TenantCode;

                    // Billing settings are added here, before the TransactionScope below is
                    // opened, so they are outside that scope.
                    InitBillingSettings(tenant, tenantLicense, tenantCode);
                }
                else
                {
                    addMode = false;

                    var parentTenant = TenantRelationProxy.GetParentTenant(formCollection["TenantId"]);

                    // The update privilege is checked only when the tenant has a parent. A tenant
                    // without a parent skips this check.
                    if (parentTenant != null && AccessControlProxy.CheckTenantAccessWithTenantScope(UserIdentity.UserId, PrivilegeConstants.UpdateTenant, parentTenant.TenantCode, "Tenant", FetchType.Access, formCollection["TenantId"]) == false)
                    {
                        throw new UnauthorizedAccessException(TenantResource.e_EditForbidden);
                    }

                    tenant = TenantProxy.GetTenantDetailsByTenantId(formCollection["TenantId"], TenantId);
                    tenantLicense = LicenseProxy.GetTenantLicenseHistory(formCollection["TenantId"]).First();
                    var tenantTypes = tenant.Types;
                    var isIsvOrReseller = tenantTypes.Any(x => (x.ID == TenantTypeConstants.ISV || x.ID == TenantTypeConstants.Reseller));

                    // The billing type may change only on the logical billing start day. For
                    // example, with start day 1 and a tenant date on the 15th, the TenantException
                    // stops the edit before any form data is bound.
                    if (tenant.TenantDetails.BillingType != formCollection["radioType"])
                    {
                        tenantDate = BillingProxy.GetTenantDate(tenant.TenantDetails.TenantCode);

                        if (tenantDate.HasValue && tenantDate.Value.Day != (int)AppSettingHelper.BillingLogicalStartDay)
                        {
                            throw new TenantException("Billing type can be changed by Biller after the particular BillCycleDay!");
                        }
                    }

                    // The stored tenant and license are overwritten with the posted values. The
                    // false flag marks this as an edit for BindFormData.
                    BindFormData(formCollection, tenant, tenantLicense, false);
                }

                //workflow configuration Started

                #region Workflow initialization
                if (addMode)
                {
                    // The signup workflow starts only when its template name and template user
                    // email are both non-blank. It starts before AddTenant runs, so a later
                    // failure does not undo it.
                    if (tenantRegWFConfigs.Workflow != null &&
                    !string.IsNullOrEmpty(tenantRegWFConfigs.Workflow.Value.TemplateName.Trim()) &&
                    !string.IsNullOrEmpty(tenantRegWFConfigs.Workflow.Value.TemplateUserEmail.Trim()))
                    {
                        workflowParametersTemplate.Clear();
                        workflowParameters.Clear();
                        workflowParametersTemplate.Add(tenant.TenantDetails.TenantName ?? string.Empty);
                        workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode ?? string.Empty);
                        workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode);
                        // Types[0] requires the bound tenant to have at least one type. Its id is
                        // the only workflow parameter passed.
                        workflowParameters.Add(tenant.Types[0].ID);
                        proxy.InitiateWorkflow(tenantRegWFConfigs.Workflow.Value.TemplateName.Trim(), tenantRegWFConfigs.Workflow.Value.TemplateUserEmail.Trim(), false, true,
                            tenant.TenantDetails.ParentTenantId, workflowParameters.ToArray(), workflowParametersTemplate.ToArray(), UserIdentity.UserId,
                            string.Empty, Guid.NewGuid(), tenant.ContactDetail.Email);
                    }

                    // The license workflow is skipped for the Free price plan type. Otherwise it
                    // starts under the same configuration rule as the signup workflow.
                    if (!formCollection["AccountType"].Equals(Convert.ToString((int)PricePlanType.Free)) && tenantLicenseWFConfigs.Workflow != null && !string.IsNullOrEmpty(tenantLicenseWFConfigs.Workflow.Value.TemplateName.Trim())
                       && !string.IsNullOrEmpty(tenantLicenseWFConfigs.Workflow.Value.TemplateUserEmail.Trim()))
                    {
                        workflowParametersTemplate.Clear();
                        workflowParameters.Clear();
                        workflowParametersTemplate.Add(tenant.TenantDetails.TenantName ?? string.Empty);
                        workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode ?? string.Empty);
                        workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode);
                        workflowParameters.Add(tenant.Types[0].ID);
                        proxy.InitiateWorkflow(tenantLicenseWFConfigs.Workflow.Value.TemplateName.Trim(), tenantLicenseWFConfigs.Workflow.Value.TemplateUserEmail.Trim(), false, true,
                            tenant.TenantDetails.ParentTenantId, workflowParameters.ToArray(), workflowParametersTemplate.ToArray(), UserIdentity.UserId,
                            string.Empty, Guid.NewGuid(), tenant.ContactDetail.Email);
                    }
                }
                #endregion
                //workflow configuration Ended


                if (tenant.Address != null && tenant.Address.InformAddress)
                {
                    AddressValidation(tenant);

                    tenant.TenantDetails.TenantName = tenant.Address.Company;

                    tenantLocalAddressProp = tenant.Address.LocalProperties;
                    tenantFactoryAddressProp = tenant.Address.FactoryProperties;
                    tenantCompanyProp = tenant.Address.CompanyProperties;
                }

                if (tenant.ContactDetail != null && tenant.ContactDetail.InformDetails)
                {
                    ContactValidation(tenant);
                    contactDetailsProp = tenant.ContactDetail.ContactProperties;
                }

                // The billing type is captured now because the edit branch later uses it to pick
                // the billing start day.
                var tenantType = tenant.TenantDetails.BillingType;
                tenant.TenantDetails.TenantLogo = formCollection["TenantDetails.TenantLogo"];
                // All saves below share one ambient transaction with a 30-minute timeout. Leaving
                // the using block without Complete, including by goto invalidstate, disposes the
                // scope and rolls back whatever enlisted in it.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new System.TimeSpan(0, 30, 0)))
                {
                    IdentityResponse<string> response;
                    if (addMode == true)
                    {
                        // AddTenant returns the new tenant's code in ResultValue. That code is
                        // written back before UpdateTenant, which then saves the company name as
                        // the tenant name.
                        response = TenantProxy.AddTenant(tenant, tenantLicense, UserIdentity.UserId, TenantId);

                        if (!response.Status)
                            goto invalidstate;
                        tenant.TenantDetails.TenantCode = response.ResultValue;

                        tenant.TenantDetails.TenantName = String.IsNullOrEmpty(tenant.Address.Company) ? tenant.TenantDetails.TenantName : tenant.Address.Company;
                        response = TenantProxy.UpdateTenant(tenant, UserIdentity.UserId, TenantId);
                        if (!response.Status)
                            goto invalidstate;
                    }
                    else
                    {
                        tenant.TenantDetails.TenantName = String.IsNullOrEmpty(tenant.Address.Company) ? tenant.TenantDetails.TenantName : tenant.Address.Company;
                        response = TenantProxy.UpdateTenant(tenant, UserIdentity.UserId, TenantId);
                        if (!response.Status)
                            goto invalidstate;

                        // The license change is recorded as Internal only when the package is
                        // unchanged and the account type is Subscription. Any other combination is
                        // recorded under ManageTenant.
                        var maintainLicenseHistory = TenantLicenseHistoryConstants.ManageTenant;
                        if (string.CompareOrdinal(tenantLicense.PackageId, formCollection["LicensePackage"]) == 0 && string.CompareOrdinal(formCollection["AccountType"], ((int)PricePlanType.Subscription).ToString()) == 0)
                        {
                            maintainLicenseHistory = TenantLicenseHistoryConstants.Internal;
                        }
                        response = TenantProxy.AssignNewLicenseToTenant(tenantLicense, UserIdentity.UserId, TenantId, maintainLicenseHistory);
                        if (!response.Status)
                            goto invalidstate;


                        // Each property is saved separately. The first failure jumps out, so the
                        // remaining properties and the commit are both skipped.
                        if (tenantCompanyProp != null)
                        {
                            foreach (TenantProperty tempTenantProp in tenantCompanyProp)
                            {
                                response = TenantProxy.AddTenantProperties(tempTenantProp, UserIdentity.UserId, TenantId);
                                if (!response.Status)
                                    goto invalidstate;
                            }
                        }

                        if (tenantLocalAddressProp != null)
                        {
                            foreach (TenantProperty tempTenantProp in tenantLocalAddressProp)
                            {
                                response = TenantProxy.AddTenantProperties(tempTenantProp, UserIdentity.UserId, TenantId);
                                if (!response.Status)
                                    goto invalidstate;
                            }
                        }

                        if (tenantFactoryAddressProp != null)
                        {
                            foreach (TenantProperty tempTenantProp in tenantFactoryAddressProp)
                            {
                                response = TenantProxy.AddTenantProperties(tempTenantProp, UserIdentity.UserId, TenantId);
                                if (!response.Status)
                                    goto invalidstate;
                            }
                        }

                        if (contactDetailsProp != null)
                        {
                            foreach (TenantProperty tempTenantProp in contactDetailsProp)
                            {
                                response = TenantProxy.AddTenantProperties(tempTenantProp, UserIdentity.UserId, TenantId);
                                if (!response.Status)
                                    goto invalidstate;
                            }
                        }

                        if (tenantDate.HasValue && tenantDate.Value.Day != (int)AppSettingHelper.BillingLogicalStartDay)
                        {
                            DayOfMonth tenantStartDay;

                            // Subscription tenants restart on the configured day. Other tenants
                            // restart on the tenant date's day number, so a tenant date on the
                            // 15th gives (DayOfMonth)15.
                            tenantStartDay = tenantType == AppConstants.BILLING_TYPE_SUBSCRIPTION ? DayOfMonth.DaysByConfig : (DayOfMonth)tenantDate.Value.Day;

                            // Reset billing start day
                            BillingProxy.EndTenant(tenant.TenantDetails.TenantCode);
                            BillingProxy.StartTenant(tenant.TenantDetails.TenantCode, tenantStartDay);
                        }

                        // Status is set to true so that the capacity pack step below runs.
                        response.Status = true;
                    }
                    // Capacity packs are saved only when claims identity is enabled.
                    if (ConfigHelper.UseClaimsIdentity)
                    {
                        #region Capacity Packs

                        if (response.Status)
                        {
                            // SelectedCapacities is a comma list of id-count entries. For example,
                            // "p1-3,p2-,p3-0" gives p1 with Count 3 and p2 with no Count. p3 is
                            // dropped, because the continue below runs whether or not the entry
                            // was added, so a count of zero or a count that doesn't parse adds
                            // nothing.
                            var selectedCapacities = formCollection["SelectedCapacities"];
                            if (!string.IsNullOrEmpty(selectedCapacities))
                            {
                                var list = selectedCapacities.Split(new char[] { ',' });
                                if (list != null && list.Length > 0)
                                {
                                    List<LicenseCapacity> capList = new List<LicenseCapacity>();

                                    foreach (var item in list)
                                    {
                                        if (!string.IsNullOrEmpty(item))
                                        {
                                            var eachCapacity = item.Split(new char[] { '-' });

                                            if (eachCapacity != null && eachCapacity.Length > 0)
                                            {
                                                if (!string.IsNullOrEmpty(eachCapacity[1]))
                                                {
                                                    int count;

                                                    Int32.TryParse(eachCapacity[1], out count);

                                                    if (count > 0)
                                                        capList.Add(new LicenseCapacity() { CapacityPackId = eachCapacity[0], Count = count }); continue;

                                                }

                                                // This is reached only when the part after the dash
                                                // is empty. The pack is added without a count.
                                                capList.Add(new LicenseCapacity() { CapacityPackId = eachCapacity[0] });
                                            }
                                        }
                                    }
                                    response = TenantProxy.AssignCapacitiesForTenant(capList, tenant.TenantDetails.TenantCode, UserIdentity.UserId, TenantId);

                                    if (!response.Status)
                                    {
                                        goto invalidstate;
                                    }
                                }
                            }
                        }

                        #endregion
                    }

                    // By this point every failed step has already jumped away, so Status is forced
                    // to true before the logo upload.
                    response.Status = true;
                    try
                    {
                        // The logo is saved only when a non-empty file was posted. Only the file
                        // name part of the upload is kept, and AppConfig.GetTenantLogo builds the
                        // final name from it and the tenant code.
                        if (Request.Files["TenantDetails.TenantLogo"] != null && Request.Files["TenantDetails.TenantLogo"].ContentLength > 0)
                        {
                            string strFilePath;
                            string logoFolder = ConfigHelper.LogoImageFolderPath;
                            string uploadedFileName = System.IO.Path.GetFileName(Request.Files["TenantDetails.TenantLogo"].FileName);
                            strFilePath = logoFolder + AppConfig.GetTenantLogo(uploadedFileName, tenant.TenantDetails.TenantCode);
                            // The full target path must start with the full logo folder path. An
                            // empty folder setting is treated as the current directory. A path
                            // outside the folder throws, and the catch below turns that into an
                            // upload error.
                            string logoFolderFullPath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(logoFolder) ? "." : logoFolder);
                            if (!System.IO.Path.GetFullPath(strFilePath).StartsWith(logoFolderFullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new InvalidOperationException("The logo path is outside the logo location.");
                            }
                            Request.Files["TenantDetails.TenantLogo"].SaveAs(strFilePath);
                        }
                    }
                    catch (Exception)
                    {

                        response.Status = false;
                        ModelState.AddModelError("TenantErrorMessage", TenantResource.e_UploadLogo);
                    }

                    if (response.Status)
                    {
                        // The transaction is completed before the group, website and notification
                        // calls below. A failure in those calls no longer rolls back the saved
                        // tenant.
                        scope.Complete();
                        var defaultTenantGroup = default(NorbeVex.Model.TenantManagement.TenantUserGroup);

                        defaultTenantGroup = TenantProxy.GetDefaultTenantGroupByTenant(tenant.TenantDetails.TenantCode);

                        // If the tenant has no default group, the tenant code itself is used as
                        // the group id. The default privilege role is assigned only when the group
                        // association succeeds.
                        var groupId = defaultTenantGroup != null ? defaultTenantGroup.GroupId : tenant.TenantDetails.TenantCode;

                        if (TenantProxy.AssociateTenantGroup(tenant.TenantDetails.TenantCode, groupId, UserIdentity.UserId))
                        {
                            TenantProxy.AssociateDefaultPrivilegeRole(tenant.TenantDetails.TenantCode, groupId, UserIdentity.UserId);
                        }

                        if (tenant.Address != null && !string.IsNullOrEmpty(tenant.Address?.OtherWebPages))
                        {
                            // OtherWebPages uses ";;" as its separator, and empty entries are
                            // removed. For example, "a;;;;b" gives two websites.
                            var websites = tenant.Address.OtherWebPages.Split(new string[] { ";;" }, StringSplitOptions.RemoveEmptyEntries);
                            if (websites != null && websites.Length > 0)
                            {
                                TenantProxy.AddTenantWebsiteAsync(tenant.TenantDetails.TenantCode, websites);
                            }
                        }

                        // Only when editing a global-definition tenant with exactly one user are
                        // the registration workflows started again, that user's password reset,
                        // and a notification sent.
                        if (!addMode && tenant.TenantDetails.BillingType == TenantConstants.TENANT_TYPE_GLOBAL_DEFINITION)
                        {
                            IList<UserDetails> users = UserDetailsProxy.GetUserDetailsByTenantId(tenant.TenantDetails.TenantCode).Values.ToList();
                            if (users != null && users.Count == 1)
                            {
                                //worklfow initiation for updation of GlobalDefinition tenant creation
                                if (tenantRegWFConfigs.Workflow != null && !string.IsNullOrEmpty(tenantRegWFConfigs.Workflow.Value.TemplateName.Trim())
                                    && !string.IsNullOrEmpty(tenantRegWFConfigs.Workflow.Value.TemplateUserEmail.Trim()))
                                {
                                    workflowParametersTemplate.Clear();
                                    workflowParameters.Clear();
                                    workflowParametersTemplate.Add(tenant.TenantDetails.TenantName ?? string.Empty);
                                    workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode ?? string.Empty);
                                    workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode);
                                    workflowParameters.Add(tenant.Types[0].ID);
                                    proxy.InitiateWorkflow(tenantRegWFConfigs.Workflow.Value.TemplateName.Trim(), tenantRegWFConfigs.Workflow.Value.TemplateUserEmail.Trim(), false, true,
                                    tenant.TenantDetails.ParentTenantId, workflowParameters.ToArray(), workflowParametersTemplate.ToArray(), UserIdentity.UserId,
                                    string.Empty, Guid.NewGuid(), tenant.ContactDetail.Email);
                                }

                                PasswordGenerator passwordGenerator = new PasswordGenerator();

                                // The reset counts as successful only when the proxy returns
                                // exactly 1 for the one user id passed. The new password is
                                // generated with length 8.
                                response.Status = UserDetailsProxy.ResetPassword(new[] { users[0].User.UserId }, passwordGenerator.GeneratePassword(8), tenant.TenantDetails.TenantCode) == 1;

                                if (!response.Status)
                                    goto invalidstate;

                                // The template placeholders are filled with the tenant name, the
                                // contact's first name and the tenant code. The notification goes
                                // to that single user's email.
                                string result = CommunicationServiceProxy.SendNotificationByTemplateName("Tenant Created Notification ", "TenantCreated", users[0].MembershipDetails.EmailId, "",
                                    new NameValueCollection() {
                                                 { "[Tenant.Tenant.TenantDetails.TenantName]", tenant.TenantDetails.TenantName},
                                                 { "[tenant.Tenant.ContactDetail.FirstName]", tenant.ContactDetail.FirstName},
                                                 { "[Tenant.Tenant.TenantDetails.TenantCode]", tenant.TenantDetails.TenantCode}
                                                 },
                                new Dictionary<string, System.IO.Stream>(0), true, new string[] { }, new string[] { }, users[0].User.UserId);
                                // A non-blank result is treated as an error message and shown
                                // through response.Messages.
                                if (!string.IsNullOrWhiteSpace(result))
                                {
                                    response.Status = false;
                                    response.Messages = new List<string>(new string[] { result });
                                    goto invalidstate;
                                }
                                //workflow initiation for updation of GlobalDefinition tenant creation
                                if (tenantLicenseWFConfigs.Workflow != null && !string.IsNullOrEmpty(tenantLicenseWFConfigs.Workflow.Value.TemplateName.Trim())
                                    && !string.IsNullOrEmpty(tenantLicenseWFConfigs.Workflow.Value.TemplateUserEmail.Trim()))
                                {
                                    workflowParametersTemplate.Clear();
                                    workflowParameters.Clear();
                                    workflowParametersTemplate.Add(tenant.TenantDetails.TenantName ?? string.Empty);
                                    workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode ?? string.Empty);
                                    workflowParametersTemplate.Add(tenant.TenantDetails.TenantCode);
                                    workflowParameters.Add(tenant.Types[0].ID);
                                    proxy.InitiateWorkflow(tenantLicenseWFConfigs.Workflow.Value.TemplateName.Trim(), tenantLicenseWFConfigs.Workflow.Value.TemplateUserEmail.Trim(), false, true,
                                    tenant.TenantDetails.ParentTenantId, workflowParameters.ToArray(), workflowParametersTemplate.ToArray(), UserIdentity.UserId,
                                    string.Empty, Guid.NewGuid(), tenant.ContactDetail.Email);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reaching this point means the logo step failed. The scope is left
                        // without Complete, so it rolls back.
                        goto invalidstate;
                    }
                }

                // The Index redirect happens only when the using block ends normally. Every
                // failure path skips it.
                return RedirectToAction("Index");
            }
            catch (ModelValidationException ex)
            {
                // Validation errors from AddressValidation, ContactValidation or the binders are
                // copied into ModelState by the exception itself.
                ex.AddModelError(ModelState);
            }
            catch (ArgumentException ex)
            {
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_ParameterEmptyOrNull);
                ExceptionService.HandleException(ex, DefaultPolicy);
            }
            catch (TenantException ex)
            {
                // Known error codes map to specific messages. The username conflict is reported
                // under the Username key. Other codes add no message but are still logged.
                if (ex.ErrorCode.Equals(ErroCodes.TenantAlreadyExists))
                {
                    ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantExist);
                }
                else if (ex.ErrorCode.Equals(ErroCodes.UsernameExists))
                {
                    ModelState.AddModelError(TenantResource.Username, TenantResource.e_UsernameExist);
                }
                else if (ex.ErrorCode.Equals(ErroCodes.TenantDomainAlreadyExists))
                {
                    ModelState.AddModelError("TenantErrorMessage", TenantResource.e_DomainExists);
                }

                ExceptionService.HandleException(ex, DefaultPolicy);
            }
            catch (System.Security.Cryptography.CryptographicException argex)
            {
                ModelState.AddModelError(TenantResource.TenantPassword, argex.Message);
                ExceptionService.HandleException(argex, DefaultPolicy);
            }
            catch (LicenseException argex)
            {
                ModelState.AddModelError("LicError", argex.Message);
                ExceptionService.HandleException(argex, DefaultPolicy);
            }
            catch (UnauthorizedAccessException)
            {
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_Access);
                ViewBag.AccessDenied = true;
            }
            catch (Exception ex)
            {
                // Any other exception is reported with the workflow error message, whatever its
                // cause.
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_WorkFlow);
                ExceptionService.HandleException(ex, DefaultPolicy);
            }

        // Both the goto jumps and every catch block end here. The form is redisplayed with the
        // bound values.
        invalidstate:
            // Errors

            if (tenant != null && tenant.Address != null)
            {
                // Country, company size, types and partitions are reloaded only when both tenant
                // and address exist. Otherwise those lists are missing from the redisplayed form.
                LoadCountry(tenant.Address.CountryId);
                LoadCompanySize(tenant.TenantDetails.CompanySize);
                LoadTenantTypes(tenant.Types);
                var tenantCode = string.IsNullOrEmpty(TenantId) ? string.Empty : tenant.TenantDetails.TenantCode;
                // The partition list here always shows every partition, because no parent filter
                // is applied on redisplay.
                LoadDataPartitionDetails(tenant.TenantDetails.DataPartitionId, false, null);
            }

            // A license is always provided, so the package list and license history can load even
            // when binding never ran.
            tenantLicense = tenantLicense ?? new TenantLicense();
            LoadLicensepackages(string.Empty, tenantLicense.PackageId);
            LoadTenantLicenseHistory(tenantLicense.TenantId);

            // Set data for display.
            ViewData["TenantDetails"] = tenant;
            ViewData["TenantLicense"] = tenantLicense;

            // The view gets the partly saved or bound objects from ViewData, together with the
            // model errors added above.
            return View();
        }
        #endregion
    }
}
