<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var reports = ViewData["ReportList"] as System.Collections.Generic.List<NorbeVex.ReportBuilder.Model.Report>; %>
  <h1>Reports</h1>
  <%= Html.ValidationSummary() %>
  <table>
    <tr><th>Name</th><th>Description</th><th></th><th></th><th></th><th></th><th></th></tr>
    <% if (reports != null) foreach (var r in reports) { %>
    <tr><td><%: r.Name %></td><td><%: r.Description %></td>
      <td><a href="<%= Url.Action("ReportDesigner", new { reportId = r.ReportId }) %>">Design</a></td>
      <td><a href="<%= Url.Action("ReportViewer", new { reportId = r.ReportId }) %>">View</a></td>
      <td><a href="<%= Url.Action("PrintView", new { reportId = r.ReportId }) %>">Print</a></td>
      <td><a href="<%= Url.Action("ExportReport", new { reportId = r.ReportId }) %>">PDF</a></td>
      <td><a href="<%= Url.Action("DeleteReport", new { reportId = r.ReportId }) %>">Delete</a></td></tr>
    <% } %>
  </table>
  <h2>New report</h2>
  <% Html.RenderPartial("ReportDetailPartialView"); %>
</asp:Content>
