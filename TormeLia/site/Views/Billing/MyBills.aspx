<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.Billing.Model.Invoice>" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Model.TenantManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Bills</h1>
  <p><%: TempData["Success"] %></p>
  <% var tenants = ViewData["TenantList"] as Dictionary<string, TenantDetails>;
     if (ViewData["viewChildBills"] != null) { %>
  <form method="get" action="<%= Url.Action("ManageChildBills") %>">
    <select name="viewTenantId"><% if (tenants != null) foreach (var t in tenants) { %><option value="<%: t.Key %>" <%= t.Key == (string)ViewData["viewTenantId"] ? "selected=\"selected\"" : "" %>><%: t.Value.TenantName %></option><% } %></select>
    <input type="submit" value="Show" />
  </form>
  <% } %>
  <% Html.RenderPartial("PartialCurrentInvoice", Model); %>
  <h2>Previous invoices</h2>
  <% Html.RenderPartial("PreviousInvoices"); %>
</asp:Content>
