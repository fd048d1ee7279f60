<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Tenants linking this user</h1>
  <%= Html.ValidationSummary() %>
  <% if (ViewData["sharedUsers"] as bool? != false) { %>
  <% Html.RenderPartial("LinkedTenantUsers", ViewData["LinkedTenants"]); %>
  <h2>Requested by the tenants</h2>
  <% Html.RenderPartial("LinkedTenantUsers", ViewData["RequstByAdmin"]); %>
  <form method="post" action="<%= Url.Action("RequestTenant", "TenantUserAssociation") %>">
    <label>Tenant <input name="tenantId" /></label>
    <label>Comments <input name="comments" /></label>
    <input type="hidden" name="status" value="" /><input type="hidden" name="linkedId" value="" />
    <input type="submit" value="Request" />
  </form>
  <% } %>
</asp:Content>
