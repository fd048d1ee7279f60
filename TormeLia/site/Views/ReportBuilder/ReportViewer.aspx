<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Report</h1>
  <form method="post" action="<%= Url.Action("PreExecuteReportByReportId") %>">
    <input type="hidden" name="reportId" value="<%: ViewData["reportId"] %>" />
    <input type="submit" value="Report objects" />
  </form>
  <a href="<%= Url.Action("PrintView", new { reportId = ViewData["reportId"] }) %>">Print</a>
  <a href="<%= Url.Action("ExportReport", new { reportId = ViewData["reportId"] }) %>">PDF</a>
</asp:Content>
