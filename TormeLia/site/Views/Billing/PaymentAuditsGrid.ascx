<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%= Html.ValidationSummary() %>
<% bool showTenant = ViewData["ShowTenantIdColumn"] is bool && (bool)ViewData["ShowTenantIdColumn"]; %>
<table>
  <tr><th>Date</th><th>Transaction</th><th>Type</th><th>Invoice</th><% if (showTenant) { %><th>Tenant</th><% } %><th>Amount</th><th>Attempt</th><th>Status</th><th>Details</th></tr>
  <% var audits = ViewBag.PaymentAudits as Dictionary<Guid, PaymentAudit>;
     if (audits != null) foreach (var audit in audits.Values) { %>
  <tr><td><%: audit.TransactionDate %></td><td><%: audit.TransactionId %></td><td><%: audit.AccountType %></td><td><%: audit.InvoiceNo %></td>
      <% if (showTenant) { %><td><%: audit.TenantId %></td><% } %><td><%: audit.Amount %></td><td><%: audit.Attempt %></td><td><%: audit.Status %></td><td><%: audit.Details %></td></tr>
  <% } %>
</table>
<p>Page <%: (object)ViewBag.PageNumber %>, <%: (object)ViewBag.TotalCount ?? 0 %> audits</p>
