<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.ReportBuilder.Model.ViewModels.ReportViewModel>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <%-- No model: the report has no objects. --%>
  <h1><%: Model != null ? Model.Name : ViewData["reportId"] %></h1>
  <table>
    <tr><th>Object</th><th>Type</th><th>Source</th><th>Rows per page</th></tr>
    <% if (Model != null) foreach (var o in Model.ReportObjects) { %>
    <tr><td><%: o.Name %></td><td><%: o.TypeId %></td><td><%: o.SourceId %></td><td><%: o.RowsPerPage %></td></tr>
    <% } %>
  </table>
  <a href="<%= Url.Action("ExportReport", new { reportId = ViewData["reportId"] }) %>">PDF</a>
</asp:Content>
