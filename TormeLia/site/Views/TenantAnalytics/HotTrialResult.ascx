<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<NorbeVex.Model.ProductAnalytics.ProductAnalyticsTrial>>" %>
<%= Html.ValidationSummary() %>
<p>Total: <%: ViewData["TotalCount"] %>, page <%: ViewData["PageNumber"] %></p>
<table>
  <tr><th>Tenant</th><th>Trial from</th><th>Trial to</th><th>Trial days</th><th>Used days</th><th>Used %</th><th>Users</th><th>Hits</th><th>Average hits</th><th>Last activity</th><th>Usage</th></tr>
  <% if (Model != null) foreach (var t in Model) { %>
  <tr><td><%: t.Name %></td><td><%: t.TrialFromDate %></td><td><%: t.TrialToDate %></td><td><%: t.TrialDays %></td><td><%: t.UsedDays %></td>
    <td><%: t.UsedPercentage %></td><td><%: t.UserCounts %></td><td><%: t.TotalHits %></td><td><%: t.AverageHits %></td><td><%: t.LastActivity %></td><td><%: t.visitFrequency %></td></tr>
  <% } %>
</table>
