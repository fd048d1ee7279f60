<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Revenues</h1>
  <%= Html.ValidationSummary() %>
  <% if (ViewData.ModelState.IsValid) { %>
  <h2>Total revenues</h2><% Html.RenderAction("TotalRevenues"); %>
  <h2>Top tenants</h2><% Html.RenderAction("TopRevenueTenants"); %>
  <h2>Revenues by tenant</h2><% Html.RenderAction("RevenuesByTenants"); %>
  <h2>Trends</h2><% Html.RenderAction("TenantRevenuesTrends"); %>
  <% } %>
</asp:Content>
