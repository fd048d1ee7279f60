<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var prefix = ViewData["SearchPrefix"] as string ?? "HotTrial"; %>
<form method="post" action="<%= Url.Action(ViewData["SearchAction"] as string ?? "HotTrial", "TenantAnalytics") %>">
  <label>Trial from <input name="<%= prefix %>.TrialFromDate" /></label>
  <label>Trial to <input name="<%= prefix %>.TrialToDate" /></label>
  <label>Days since last activity <input name="<%= prefix %>.SinceLastActivity" value="0" /></label>
  <label>Usage <%= Html.DropDownList(prefix + ".VisitFrequently", (System.Collections.Generic.List<SelectListItem>)ViewData["ApplicationFreq"]) %></label>
  <label>Page size <input name="pageSize" value="10" /></label>
  <input type="submit" value="Search" />
</form>
