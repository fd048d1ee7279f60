<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var tenant = ViewData["Tenant"] as NorbeVex.Model.TenantManagement.Tenant ?? new NorbeVex.Model.TenantManagement.Tenant();
     var plans = ViewBag.PackagePricePlans as IDictionary<string, List<NorbeVex.Billing.Model.PricePlan>> ?? new Dictionary<string, List<NorbeVex.Billing.Model.PricePlan>>(); %>
  <h1>Sign up</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("TenantSelfRegistration", "TenantSelfRegistration") %>">
    <label>Company <%= Html.TextBox("Tenant.TenantDetails.TenantName", tenant.TenantDetails.TenantName) %></label>
    <label>Company code <%= Html.TextBox("Tenant.TenantDetails.TenantCodeString", tenant.TenantDetails.TenantCodeString) %></label>
    <label>Company size <%= Html.DropDownList("Tenant.TenantDetails.CompanySize", ViewData["CompanySize"] as SelectList ?? new SelectList(new string[0])) %></label>
    <label>First name <%= Html.TextBox("Tenant.ContactDetail.FirstName", tenant.ContactDetail.FirstName) %></label>
    <label>Last name <%= Html.TextBox("Tenant.ContactDetail.LastName", tenant.ContactDetail.LastName) %></label>
    <label>Phone <%= Html.TextBox("Tenant.ContactDetail.Phone", tenant.ContactDetail.Phone) %></label>
    <label>Email <%= Html.TextBox("Tenant.ContactDetail.Email", tenant.ContactDetail.Email) %></label>
    <label>User name <%= Html.TextBox("Tenant.TenantAdminMembershipdetail.UserName", tenant.TenantAdminMembershipdetail.UserName) %></label>
    <label>Password <%= Html.Password("Tenant.TenantAdminMembershipdetail.Password") %></label>
    <label>Confirm password <%= Html.Password("ConfirmPassword") %></label>
    <table>
      <tr><th>Package</th><th>Price plan</th></tr>
      <% foreach (var package in ViewBag.AvailablePackages as IEnumerable<NorbeVex.Model.LicenseManagement.LicensePackage> ?? new NorbeVex.Model.LicenseManagement.LicensePackage[0]) { %>
      <tr><td><label><%= Html.RadioButton("PackageId", package.LicensepackageId, package.LicensepackageId == ViewData["PackageId"] as string) %> <%: package.Name %></label></td>
        <td><% if (plans.ContainsKey(package.LicensepackageId)) foreach (var plan in plans[package.LicensepackageId]) { %>
          <label><%= Html.RadioButton("PricePlanId", plan.Id.ToString(), plan.Id.ToString() == ViewData["PricePlanId"] as string) %> <%: plan.Name %> <%: plan.Price %> (<%: plan.BillFrequency %>)</label>
        <% } %></td></tr>
      <% } %>
    </table>
    <label>Bill frequency <%= Html.DropDownList("billingFrequency", new SelectList(Enum.GetNames(typeof(NorbeVex.Billing.Model.BillFrequency)))) %></label>
    <label>Discount code <%= Html.TextBox("DiscountCode", ViewBag.DiscountCode as string) %></label>
    <%= Html.Hidden("MembershipId", ViewBag.MembershipId as string) %>
    <label>Identity provider <%= Html.TextBox("TenantIdProvider", ViewBag.Provider as string) %></label>
    <label>Authentication type <%= Html.TextBox("UserAuthenticationType", ViewBag.AuthenticationType as string) %></label>
    <label>On-premise server <%= Html.TextBox("OnPremiseServerUri", ViewBag.OnPremiseLDAPUri as string) %></label>
    <input type="submit" value="Sign up" />
  </form>
</asp:Content>
