<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Requests</h1>
  <%= Html.ValidationSummary() %>
  <h2>Requested by this user</h2>
  <% Html.RenderPartial("LinkedTenantUsers", ViewData["RequstByUser"]); %>
  <h2>Requested by the tenants</h2>
  <% Html.RenderPartial("LinkedTenantUsers", ViewData["RequstByAdmin"]); %>
</asp:Content>
