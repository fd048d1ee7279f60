<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Func<string, object> T = key => GetGlobalResourceObject("DatabaseAnalyticsResource", key); %>
<% if (ViewBag.ServerListItem != null) { %>
<form method="post" action="<%= Url.Action("SearchDatabaseAnalytics", "DatabaseAnalytics") %>">
  <input type="hidden" name="tenantId" value="<%: Request["tenantId"] %>" />
  <input type="hidden" name="filter" value="<%: ViewBag.Filter %>" />
  <label><%: T("lbl_ServerName") %> <%= Html.ListBox("ServerNames", (System.Collections.Generic.IEnumerable<SelectListItem>)ViewBag.ServerListItem) %></label>
  <label><%: T("lbl_DatabaseName") %> <input name="DbNames" value="All" /></label>
  <label><%: T("lbl_StartDate") %> <input name="StartDate" /></label>
  <label><%: T("lbl_EndDate") %> <input name="EndDate" /></label>
  <% if (ViewData["DbAnalyticsMetrics"] != null) { %>
  <%= Html.DropDownList("Metrics", (SelectList)ViewData["DbAnalyticsMetrics"]) %> <%= Html.DropDownList("SearchOperand", (SelectList)ViewData["DbAnalyticsOperands"]) %> <input name="SearchValue" />
  <% } %>
  <input type="submit" value="<%: T("h_AnalyticsDetails") %>" />
</form>
<% } %>
<% Html.RenderPartial("PreviewDatabaseAnalytics"); %>
