<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var report = ViewData["report"] as NorbeVex.ReportBuilder.Model.Report ?? new NorbeVex.ReportBuilder.Model.Report(); %>
<form method="post" action="<%= Url.Action("ManageReport", "ReportBuilder") %>">
  <input type="hidden" name="ReportId" value="<%: report.ReportId %>" />
  <label>Name <input name="Name" value="<%: report.Name %>" /></label>
  <label>Description <input name="Description" value="<%: report.Description %>" /></label>
  <input type="submit" value="Save report" />
</form>
