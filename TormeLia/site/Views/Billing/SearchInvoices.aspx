<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%@ Import Namespace="NorbeVex.Model.TenantManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Invoices</h1>
  <% var condition = ViewData["SearchCondition"] as InvoiceSearchCondition ?? new InvoiceSearchCondition();
     var tenants = ViewData["TenantList"] as Dictionary<string, TenantDetails> ?? new Dictionary<string, TenantDetails>(); %>
  <form method="get" action="<%= Url.Action("SearchInvoices") %>">
    <label>Tenant <select name="viewTenantId"><option value="">All</option>
      <% foreach (var t in tenants) { %><option value="<%: t.Key %>" <%= t.Key == (string)ViewData["viewTenantId"] ? "selected=\"selected\"" : "" %>><%: t.Value.TenantName %></option><% } %></select></label>
    <label>Status <select name="InvoiceStatus"><option value="">All</option>
      <% foreach (InvoiceStatus s in Enum.GetValues(typeof(InvoiceStatus))) { %><option <%= s == condition.InvoiceStatus ? "selected=\"selected\"" : "" %>><%: s %></option><% } %></select></label>
    <label>From <input name="FromInvoiceDate" value="<%: condition.FromInvoiceDate %>" /></label>
    <label>To <input name="ToInvoiceDate" value="<%: condition.ToInvoiceDate %>" /></label>
    <label>Page <input name="page" value="<%: ViewData["PageNumber"] ?? 1 %>" /></label>
    <input type="hidden" name="pageSize" value="<%: ViewData["PageSize"] ?? 10 %>" />
    <input type="submit" value="Search" />
  </form>
  <p><%: ViewData["TotalCount"] ?? 0 %> invoices</p>
  <% Html.RenderPartial("InvoiceSearchGrid", ViewData["InvoiceList"]); %>
</asp:Content>
