<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var tenant = ViewData["TenantDetails"] as NorbeVex.Model.TenantManagement.Tenant;
     bool adding = ViewData["FormMode"] as NorbeVex.Model.ViewManagement.CurrentFormMode? != NorbeVex.Model.ViewManagement.CurrentFormMode.Edit; %>
  <h1><%: adding ? "Add tenant" : "Edit tenant" %></h1>
  <%= Html.ValidationSummary() %>
  <form method="post" enctype="multipart/form-data" action="<%= Url.Action("ManageTenant", "Tenant") %>">
    <%-- The post adds a tenant when FormMode is Insert, else updates the tenant TenantId names. --%>
    <input type="hidden" name="FormMode" value="<%= adding ? (int)NorbeVex.Model.ViewManagement.CurrentFormMode.Insert : (int)NorbeVex.Model.ViewManagement.CurrentFormMode.Update %>" />
    <input type="hidden" name="TenantId" value="<%: tenant != null ? tenant.TenantDetails.TenantCode : "" %>" />
    <% Html.RenderPartial("TenantFields"); %>
    <label>Billing type <%= Html.TextBox("radioType", tenant != null ? tenant.TenantDetails.BillingType : "") %></label>
    <label>Account type <%= Html.DropDownList("AccountType", EnumHelper.GetSelectList(typeof(NorbeVex.Library.Constants.PricePlanType))) %></label>
    <label>Logo <input type="file" name="TenantDetails.TenantLogo" /></label>
    <input type="submit" value="Save" />
  </form>
  <a href="<%= Url.Action("Index", "Tenant") %>">Tenants</a>
</asp:Content>
