<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Choose a tenant</h1>
  <%= Html.ValidationSummary() %>
  <p><%: TempData["Error"] %></p>
  <% var tenants = ViewData["TenantList"] as System.Collections.Generic.List<TormeLia.Models.TenantViewModel>;
     if (tenants != null) foreach (var t in tenants) { %>
    <a href="<%= Url.Action("SetSessionTenant", "Home", new { sessionTenantId = t.TenantDetails.TenantCode }) %>"><%: t.TenantDetails.TenantName %></a><br />
  <% } %>
</asp:Content>
