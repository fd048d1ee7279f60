<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%@ Import Namespace="NorbeVex.Model.TenantManagement" %>
<%= Html.ValidationSummary() %>
<form method="get" action="<%= Url.Action("TopRevenueTenants", "Billing") %>">
  <label>Year <input name="year" value="<%: (object)ViewBag.year %>" /></label>
  <label>Tenants <input name="topCount" value="<%: (object)ViewBag.topCount %>" /></label>
  <input type="submit" value="Show" />
</form>
<% var tenants = ViewData["TenantList"] as Dictionary<string, TenantDetails> ?? new Dictionary<string, TenantDetails>();
   var stats = ViewData["TotalStats"] as Dictionary<Guid, BillStatistics>; %>
<table>
  <tr><th>Tenant</th><th>Bills</th><th>Amount</th><th>Paid</th><th>Overdue</th></tr>
  <% if (stats != null) foreach (var s in stats.Values) { %>
  <tr><td><%: tenants.ContainsKey(s.TenantId.ToString()) ? tenants[s.TenantId.ToString()].TenantName : s.TenantId.ToString() %></td>
      <td><%: s.TotalBills %></td><td><%: s.TotalAmount %></td><td><%: s.TotalPaid %></td><td><%: s.Overdue %></td></tr>
  <% } %>
</table>
