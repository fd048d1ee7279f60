using System;
using System.Collections.Generic;
using System.Web.Mvc;
using NorbeVex.Library;
using NorbeVex.Library.ValidationHandler;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.MasterData;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.MasterData;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.MasterData;
using NorbeVex.View;
using TormeLia.Models;
using Resources;

namespace TormeLia.Controllers
{
    /// <summary>
    /// The tenant list action, and the tenant form's binding, lists (countries, licence packages,
    /// licence history) and validations. Field keys follow the form's "Tenant" and "TenantLicense"
    /// prefixes.
    /// </summary>
    public partial class TenantController : CelloController
    {
        /// <summary>
        /// The tenant list (TenantList and the activation actions return here): the current
        /// tenant's child tenants that pass the search's filters, a page at a time.
        /// </summary>
        public ActionResult Index(TenantViewSearch searchCondition)
        {
            this.LoadTenantDetails(searchCondition ?? new TenantViewSearch());
            return this.View();
        }

        /// <summary>
        /// Takes the posted tenant ("Tenant." fields, its types from SelectedTenantTypes, its billing
        /// type from radioType) and licence ("TenantLicense." fields); a new tenant's parent is the
        /// current tenant. A form that does not bind, or names no tenant type, is refused.
        /// </summary>
        private void BindFormData(FormCollection formCollection, Tenant tenant, TenantLicense tenantLicense, bool addMode)
        {
            if (!TryUpdateModel(tenant, "Tenant", formCollection) || !TryUpdateModel(tenantLicense, "TenantLicense", formCollection))
            {
                throw new ModelValidationException("TenantErrorMessage", TenantResource.e_InvalidRequest);
            }

            string[] types = (formCollection["SelectedTenantTypes"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (types.Length == 0)
            {
                throw new ModelValidationException("Tenant.Types", TenantResource.e_ChooseTenantType);
            }

            tenant.Types = new List<TenantType>();
            foreach (string type in types)
            {
                tenant.Types.Add(new TenantType { ID = type });
            }

            tenant.TenantDetails.BillingType = formCollection["radioType"];
            if (addMode)
            {
                tenant.TenantDetails.ParentTenantId = this.TenantId;
            }

            tenantLicense.TenantId = tenant.TenantDetails.TenantCode;
        }

        private void LoadCountry(string selectedId)
        {
            try
            {
                List<Country> countries = CountryProxy.GetAllCountry() ?? new List<Country>();
                countries.Insert(0, new Country { CountryId = "", Name = "--Select Country--" });
                ViewData["Tenant.Address.CountryId"] = new SelectList(countries, "CountryId", "Name", selectedId);
            }
            catch (MasterDataException masterEx)
            {
                ExceptionService.HandleException(masterEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_CountryLoaded);
            }
        }

        /// <summary>
        /// A new tenant gets a package of its parent (tenantId: the parent), an existing one a
        /// package its parent may assign to it (tenantId: the tenant); no tenant: the current one's.
        /// </summary>
        private void LoadLicensepackages(string tenantId, string selectedPackageId, bool isAddMode = false)
        {
            List<LicensePackage> packages = null;
            try
            {
                packages = string.IsNullOrEmpty(tenantId) ? LicenseProxy.GetAllLicensePackage(this.TenantId)
                    : isAddMode ? LicenseProxy.GetAllLicensePackage(tenantId) : LicenseProxy.GetAssignableLicensePackages(tenantId);
            }
            catch (LicenseException licEx)
            {
                ExceptionService.HandleException(licEx, DefaultPolicy);
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantLicense);
            }

            ViewData["TenantLicense.PackageId"] = new SelectList(packages ?? new List<LicensePackage>(), "LicensepackageId", "Name", selectedPackageId);
        }

        private void LoadTenantLicenseHistory(string tenantId)
        {
            ViewData["TenantLicenseHistory"] = string.IsNullOrEmpty(tenantId) ? new List<TenantLicense>() : LicenseProxy.GetTenantLicenseHistory(tenantId);
        }

        private void ValidateTenant(TenantDetails tenantDetails)
        {
            if (string.IsNullOrWhiteSpace(tenantDetails.TenantCodeString))
            {
                ModelState.AddModelError("Tenant.TenantDetails.TenantCodeString", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantCode);
            }
            else if (!Util.ValidateAlphaNumeric(tenantDetails.TenantCodeString))
            {
                ModelState.AddModelError("Tenant.TenantDetails.TenantCodeString", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_InvalidTenantCode);
            }

            if (string.IsNullOrWhiteSpace(tenantDetails.TenantName))
            {
                ModelState.AddModelError("Tenant.TenantDetails.TenantName", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_TenantName);
            }

            if (!string.IsNullOrWhiteSpace(tenantDetails.URL) && !Util.ValidateURL(tenantDetails.URL))
            {
                ModelState.AddModelError("Tenant.TenantDetails.URL", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_URL);
            }

            if (string.IsNullOrWhiteSpace(tenantDetails.CompanySize) || tenantDetails.CompanySize.Equals("-1"))
            {
                tenantDetails.CompanySize = null;
            }
        }

        /// <summary>
        /// A licence needs a package and ends after it starts; an existing licence (oldLicense)
        /// cannot be moved to start before the stored one.
        /// </summary>
        private void ValidateLicense(TenantLicense tenantLicense, TenantLicense oldLicense)
        {
            if (string.IsNullOrEmpty(tenantLicense.PackageId))
            {
                ModelState.AddModelError("TenantLicense.PackageId", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_Package);
            }

            if (tenantLicense.ValidityEnd.HasValue && tenantLicense.ValidityEnd.Value.Date < tenantLicense.ValidityStart.Date)
            {
                ModelState.AddModelError("TenantLicense.ValidityEnd", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_ValidityEnd);
            }

            if (oldLicense != null && tenantLicense.ValidityStart.Date < oldLicense.ValidityStart.Date)
            {
                ModelState.AddModelError("TenantLicense.ValidityStart", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_ValidityStart);
            }
        }

        /// <summary>
        /// The new tenant's administrator: a name, a valid user name and email id.
        /// </summary>
        private void ValidateUserAndMembership(MembershipDetails membership, User user)
        {
            if (user == null || string.IsNullOrWhiteSpace(user.FirstName))
            {
                ModelState.AddModelError("Tenant.TenantAdminUserdetail.FirstName", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_FirstName);
            }

            if (user == null || string.IsNullOrWhiteSpace(user.LastName))
            {
                ModelState.AddModelError("Tenant.TenantAdminUserdetail.LastName", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_LastName);
            }

            if (membership == null || string.IsNullOrWhiteSpace(membership.UserName) || !Util.ValidateIdentifier(membership.UserName))
            {
                ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.UserName", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_UserNameFormate);
            }

            if (membership == null || string.IsNullOrWhiteSpace(membership.EmailId) || !membership.EmailId.ValidateEmailId())
            {
                ModelState.AddModelError("Tenant.TenantAdminMembershipdetail.EmailId", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_AdminEmailId);
            }
        }

        /// <summary>
        /// An address the form fills in needs its street, city, country and postal code.
        /// </summary>
        private void ValidateRegAddress(Address address)
        {
            if (string.IsNullOrWhiteSpace(address.Address1) || string.IsNullOrWhiteSpace(address.City)
                || string.IsNullOrWhiteSpace(address.CountryId) || string.IsNullOrWhiteSpace(address.PostalCode))
            {
                ModelState.AddModelError("Tenant.Address.Address1", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_Address);
            }
        }

        /// <summary>
        /// A contact the form fills in needs a name, a phone and a valid email id.
        /// </summary>
        private void ValidateContactDetails(ContactDetails contactDetails)
        {
            if (string.IsNullOrWhiteSpace(contactDetails.FirstName))
            {
                ModelState.AddModelError("Tenant.ContactDetail.FirstName", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_FirstName);
            }

            if (string.IsNullOrWhiteSpace(contactDetails.LastName))
            {
                ModelState.AddModelError("Tenant.ContactDetail.LastName", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_LastName);
            }

            if (string.IsNullOrWhiteSpace(contactDetails.Phone))
            {
                ModelState.AddModelError("Tenant.ContactDetail.Phone", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_Phone);
            }

            if (string.IsNullOrWhiteSpace(contactDetails.Email))
            {
                ModelState.AddModelError("Tenant.ContactDetail.Email", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_ContactEmail);
            }
            else if (!contactDetails.Email.ValidateEmailId())
            {
                ModelState.AddModelError("Tenant.ContactDetail.Email", "");
                ModelState.AddModelError("TenantErrorMessage", TenantResource.e_ContactInvalidEmailId);
            }
        }
    }
}
