<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- The tenant and licence fields the tenant forms bind ("Tenant." and "TenantLicense." prefixes), their types and taxes. --%>
<% var tenant = ViewData["TenantDetails"] as NorbeVex.Model.TenantManagement.Tenant ?? new NorbeVex.Model.TenantManagement.Tenant();
   var license = ViewData["TenantLicense"] as NorbeVex.Model.LicenseManagement.TenantLicense ?? new NorbeVex.Model.LicenseManagement.TenantLicense();
   var address = tenant.Address ?? new NorbeVex.Model.TenantManagement.Address();
   var contact = tenant.ContactDetail ?? new NorbeVex.Model.TenantManagement.ContactDetails(); %>
<fieldset><legend>Tenant</legend>
  <label>Name <%= Html.TextBox("Tenant.TenantDetails.TenantName", tenant.TenantDetails.TenantName) %></label>
  <label>Code <%= Html.TextBox("Tenant.TenantDetails.TenantCodeString", tenant.TenantDetails.TenantCodeString) %></label>
  <label>URL <%= Html.TextBox("Tenant.TenantDetails.URL", tenant.TenantDetails.URL) %></label>
  <label>Company size <%= Html.DropDownList("Tenant.TenantDetails.CompanySize", ViewData["Tenant.CompanySize"] as SelectList ?? new SelectList(new string[0])) %></label>
  <label>Data partition <%= Html.DropDownList("Tenant.TenantDetails.DataPartitionId", ViewData["Tenant.TenantDetails.DataPartitionId"] as IEnumerable<SelectListItem> ?? new SelectListItem[0]) %></label>
  <p>Types:
  <% foreach (var type in ViewData["Tenant.Types"] as IEnumerable<SelectListItem> ?? new SelectListItem[0]) { %>
    <label><input type="checkbox" name="SelectedTenantTypes" value="<%: type.Value %>" <%= type.Selected ? "checked=\"checked\"" : "" %> /> <%: type.Text %></label>
  <% } %></p>
</fieldset>
<fieldset><legend>Address</legend>
  <label>Address <%= Html.TextBox("Tenant.Address.Address1", address.Address1) %></label>
  <label>City <%= Html.TextBox("Tenant.Address.City", address.City) %></label>
  <label>State <%= Html.TextBox("Tenant.Address.State", address.State) %></label>
  <label>Country <%= Html.DropDownList("Tenant.Address.CountryId", ViewData["Tenant.Address.CountryId"] as SelectList ?? new SelectList(new string[0])) %></label>
  <label>Postal code <%= Html.TextBox("Tenant.Address.PostalCode", address.PostalCode) %></label>
</fieldset>
<fieldset><legend>Contact</legend>
  <label>First name <%= Html.TextBox("Tenant.ContactDetail.FirstName", contact.FirstName) %></label>
  <label>Last name <%= Html.TextBox("Tenant.ContactDetail.LastName", contact.LastName) %></label>
  <label>Phone <%= Html.TextBox("Tenant.ContactDetail.Phone", contact.Phone) %></label>
  <label>Email <%= Html.TextBox("Tenant.ContactDetail.Email", contact.Email) %></label>
</fieldset>
<% if (string.IsNullOrEmpty(tenant.TenantDetails.TenantCode)) { %>
<fieldset><legend>Administrator</legend>
  <label>First name <%= Html.TextBox("Tenant.TenantAdminUserdetail.FirstName") %></label>
  <label>Last name <%= Html.TextBox("Tenant.TenantAdminUserdetail.LastName") %></label>
  <label>User name <%= Html.TextBox("Tenant.TenantAdminMembershipdetail.UserName") %></label>
  <label>Email <%= Html.TextBox("Tenant.TenantAdminMembershipdetail.EmailId") %></label>
  <label>Password <%= Html.Password("Tenant.TenantAdminMembershipdetail.Password") %></label>
</fieldset>
<% } %>
<fieldset><legend>Licence</legend>
  <label>Package <%= Html.DropDownList("TenantLicense.PackageId", ViewData["TenantLicense.PackageId"] as SelectList ?? new SelectList(new string[0])) %></label>
  <label>Price plan <%= Html.DropDownList("TenantLicense.PricePlanId", ViewData["PricePlanList"] as IEnumerable<SelectListItem> ?? new SelectListItem[0]) %></label>
  <label>Valid from <%= Html.TextBox("TenantLicense.ValidityStart", license.ValidityStart.ToShortDateString()) %></label>
  <label>Valid to <%= Html.TextBox("TenantLicense.ValidityEnd", license.ValidityEnd.HasValue ? license.ValidityEnd.Value.ToShortDateString() : "") %></label>
</fieldset>
<table>
  <tr><th>Package</th><th>From</th><th>To</th></tr>
  <% foreach (var history in ViewData["TenantLicenseHistory"] as IEnumerable<NorbeVex.Model.LicenseManagement.TenantLicense> ?? new NorbeVex.Model.LicenseManagement.TenantLicense[0]) { %>
  <tr><td><%: history.PackageName %></td><td><%: history.ValidityStart %></td><td><%: history.ValidityEnd %></td></tr>
  <% } %>
</table>
<% if (ViewData["IsIsvOrReseller"] as bool? == true) { Html.RenderPartial("TaxRates", ViewData["TaxRate"]); } %>
