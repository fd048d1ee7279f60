<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%@ Import Namespace="NorbeVex.Model.TenantManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Payment audits</h1>
  <% var condition = ViewBag.SearchCondition as PaymentAuditSearchCondition ?? new PaymentAuditSearchCondition();
     var tenants = ViewData["TenantList"] as Dictionary<string, TenantDetails>; %>
  <form method="get" action="<%= Url.Action(ViewContext.RouteData.GetRequiredString("action")) %>">
    <% if (tenants != null) { %>
    <label>Tenant <select name="TenantIds"><option value="">All</option>
      <% foreach (var t in tenants) { %><option value="<%: t.Key %>"><%: t.Value.TenantName %></option><% } %></select></label>
    <% } %>
    <label>From <input name="FromDate" value="<%: condition.FromDate %>" /></label>
    <label>To <input name="ToDate" value="<%: condition.ToDate %>" /></label>
    <label>Transaction <input name="TransactionId" value="<%: condition.TransactionId %>" /></label>
    <label>Invoice <input name="InvoiceNo" value="<%: condition.InvoiceNo %>" /></label>
    <label>Status <input name="Status" value="<%: condition.Status %>" /></label>
    <label>Page <input name="page" value="<%: (object)ViewBag.PageNumber ?? 1 %>" /></label>
    <input type="hidden" name="pageSize" value="<%: (object)ViewBag.PageSize ?? 10 %>" />
    <input type="submit" value="Search" />
  </form>
  <% Html.RenderPartial("PaymentAuditsGrid"); %>
</asp:Content>
