<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Func<string, object> T = key => GetGlobalResourceObject("DatabaseAnalyticsResource", key); %>
<% var details = ViewBag.AnalyticsDetails as System.Collections.Generic.Dictionary<DateTime, NorbeVex.DbAnalytics.Model.AnalyticsMetrics>; %>
<%= Html.ValidationSummary() %>
<% if (details != null) { %>
<table>
  <tr><th><%: T("lbl_AnalyticsDate") %></th><th><%: T("lbl_MemoryUsage") %></th><th><%: T("lbl_CpuTime") %></th>
    <th><%: T("lbl_Read") %></th><th><%: T("lbl_Writes") %></th><th><%: T("lbl_LogicalReads") %></th>
    <th><%: T("lbl_NewConnection") %></th><th><%: T("lbl_TotalConnection") %></th></tr>
  <% foreach (var m in details.Values) { %>
  <tr><td><%: m.AnalyticsDate %></td><td><%: m.MemoryUsage %></td><td><%: m.CpuTime %></td><td><%: m.Reads %></td><td><%: m.Writes %></td><td><%: m.LogicalReads %></td><td><%: m.NewConnection %></td><td><%: m.TotalConnection %></td></tr>
  <% } %>
</table>
<% } %>
