<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%@ Import Namespace="NorbeVex.Model.TenantManagement" %>
<%= Html.ValidationSummary() %>
<% var tenants = ViewData["TenantList"] as Dictionary<string, TenantDetails> ?? new Dictionary<string, TenantDetails>();
   var selected = ViewBag.selectedTenantIds as string[] ?? new string[0];
   var stats = ViewData["BillStatistics"] as Dictionary<string, Dictionary<Guid, BillStatistics>> ?? new Dictionary<string, Dictionary<Guid, BillStatistics>>(); %>
<form method="get" action="<%= Url.Action("TenantRevenuesTrends", "Billing") %>">
  <% foreach (var t in tenants) { %><label><input type="checkbox" name="selectedTenantIds" value="<%: t.Key %>" <%= selected.Contains(t.Key) ? "checked=\"checked\"" : "" %> /><%: t.Value.TenantName %></label><% } %>
  <label>From <input name="minYear" value="<%: (object)ViewBag.minYear %>" /></label>
  <label>to <input name="maxYear" value="<%: (object)ViewBag.maxYear %>" /></label>
  <input type="submit" value="Show" />
</form>
<table>
  <tr><th>Tenant</th><% foreach (var year in stats.Keys) { %><th><%: year %></th><% } %></tr>
  <% foreach (var id in selected) { Guid tenantId; if (!Guid.TryParse(id, out tenantId)) continue; %>
  <tr><td><%: tenants.ContainsKey(id) ? tenants[id].TenantName : id %></td>
    <% foreach (var year in stats.Values) { %><td><%: year != null && year.ContainsKey(tenantId) ? year[tenantId].TotalAmount : 0 %></td><% } %></tr>
  <% } %>
</table>
