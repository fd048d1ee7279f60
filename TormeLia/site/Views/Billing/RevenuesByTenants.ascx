<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%@ Import Namespace="NorbeVex.Model.TenantManagement" %>
<%= Html.ValidationSummary() %>
<% var condition = ViewData["SearchCondition"] as BillStatisticsSearchCondition ?? new BillStatisticsSearchCondition();
   var tenants = ViewData["TenantList"] as Dictionary<string, TenantDetails> ?? new Dictionary<string, TenantDetails>();
   var stats = ViewData["BillStatistics"] as Dictionary<Guid, BillStatistics>; %>
<form method="get" action="<%= Url.Action("RevenuesByTenants", "Billing") %>">
  <label>Year <input name="year" value="<%: ViewData["year"] %>" /></label>
  <label>Only overdue <input type="checkbox" name="OnlyOverdue" value="true" <%= condition.OnlyOverdue ? "checked=\"checked\"" : "" %> /></label>
  <label>Overdue from <input name="MinOverdueAmount" value="<%: condition.MinOverdueAmount %>" /></label>
  <label>to <input name="MaxOverdueAmount" value="<%: condition.MaxOverdueAmount %>" /></label>
  <label>Total from <input name="MinTotalAmount" value="<%: condition.MinTotalAmount %>" /></label>
  <label>to <input name="MaxTotalAmount" value="<%: condition.MaxTotalAmount %>" /></label>
  <input type="submit" value="Show" />
</form>
<table>
  <tr><th>Tenant</th><th>Bills</th><th>Amount</th><th>Paid</th><th>Tax</th><th>Overdue</th></tr>
  <% if (stats != null) foreach (var s in stats.Values) { %>
  <tr><td><%: tenants.ContainsKey(s.TenantId.ToString()) ? tenants[s.TenantId.ToString()].TenantName : s.TenantId.ToString() %></td>
      <td><%: s.TotalBills %></td><td><%: s.TotalAmount %></td><td><%: s.TotalPaid %></td><td><%: s.TotalTax %></td><td><%: s.Overdue %></td></tr>
  <% } %>
</table>
