<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var report = ViewData["report"] as NorbeVex.ReportBuilder.Model.Report; var reportId = ViewData["reportId"] as string; %>
  <h1>Report <%: report != null ? report.Name : reportId %></h1>
  <% Html.RenderPartial("ReportDetailPartialView"); %>
  <table>
    <tr><th>Object</th><th>Type</th><th>Order</th><th></th><th></th></tr>
    <% if (report != null && report.ReportObjects != null) foreach (var o in report.ReportObjects.Values) { %>
    <tr><td><%: o.Name %></td><td><%: o.TypeId %></td><td><%: o.Ordinal %></td>
      <td><a href="<%= Url.Action("EditReportObject", new { o.ReportObjectId, o.ReportId, o.TypeId, o.SourceId, o.Ordinal, o.Name, o.RowsPerPage }) %>">Edit</a></td>
      <td><form method="post" action="<%= Url.Action("DeleteReportObject") %>"><input type="hidden" name="reportObjectId" value="<%: o.ReportObjectId %>" /><input type="submit" value="Delete" /></form></td></tr>
    <% } %>
  </table>
  <form method="get" action="<%= Url.Action("ReportObject") %>">
    <input type="hidden" name="ReportId" value="<%: reportId %>" />
    <select name="TypeId">
      <option value="A0DFECED-33F3-4DE1-91C4-3203E5EB2194">Table</option>
      <option value="AE02E1E0-F37A-41B9-8098-64C9E71360C1">Text</option>
      <option value="5A3B3969-F960-4B1F-B9DD-9DE2A776AEA5">Image</option>
      <option value="35F17E82-DC46-491F-A6E2-A874258DC135">Chart</option>
    </select>
    <label>Order <input name="Ordinal" value="<%: report != null && report.ReportObjects != null ? report.ReportObjects.Count + 1 : 1 %>" /></label>
    <input type="submit" value="Add object" />
  </form>
  <a href="<%= Url.Action("ReportViewer", new { reportId }) %>">View</a>
  <a href="<%= Url.Action("Index") %>">Reports</a>
</asp:Content>
