<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var tenant = ViewData["TenantDetails"] as NorbeVex.Model.TenantManagement.Tenant; %>
  <h1>Tenant</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("Tenant", "Tenant") %>">
    <input type="hidden" name="Tenant.Identifier" value="<%: tenant != null ? tenant.Identifier : "" %>" />
    <% Html.RenderPartial("TenantFields"); %>
    <label>Identity provider <%= Html.TextBox("TenantIdProvider", ViewBag.Provider as string) %></label>
    <label>Authentication type <%= Html.TextBox("UserAuthenticationType", ViewBag.AuthenticationType as string) %></label>
    <label>On-premise server <%= Html.TextBox("OnPremiseServerUri", ViewBag.OnPremiseLDAPUri as string) %></label>
    <label>User connection string <%= Html.TextBox("UserConnectionString", ViewData["UserConnectionString"]) %></label>
    <input type="submit" value="Save" />
  </form>
  <a href="<%= Url.Action("Index", "Tenant") %>">Tenants</a>
</asp:Content>
