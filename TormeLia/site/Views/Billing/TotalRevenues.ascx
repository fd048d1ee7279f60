<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%= Html.ValidationSummary() %>
<form method="get" action="<%= Url.Action("TotalRevenues", "Billing") %>">
  <label>Year <input name="year" value="<%: (object)ViewBag.year %>" /></label>
  <input type="submit" value="Show" />
</form>
<table>
  <tr><th>Month</th><th>Tenants</th><th>Recurring</th><th>Usage</th><th>Total</th></tr>
  <% var revenues = ViewData["RevenueData"] as Dictionary<DateTime, Tuple<int, double, double, double>>;
     if (revenues != null) foreach (var r in revenues) { %>
  <tr><td><%: r.Key.ToString("yyyy-MM") %></td><td><%: r.Value.Item1 %></td><td><%: r.Value.Item2 %></td><td><%: r.Value.Item3 %></td><td><%: r.Value.Item4 %></td></tr>
  <% } %>
</table>
