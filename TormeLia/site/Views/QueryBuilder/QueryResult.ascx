<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Data.DataTable>" %>
<%= Html.ValidationSummary() %>
<% if (Model != null) { %>
<p>Records: <%: ViewData["totalRecords"] %></p>
<table>
  <tr><% foreach (System.Data.DataColumn column in Model.Columns) { %><th><%: column.ColumnName %></th><% } %></tr>
  <% foreach (System.Data.DataRow row in Model.Rows) { %>
  <tr><% foreach (var value in row.ItemArray) { %><td><%: value %></td><% } %></tr>
  <% } %>
</table>
<% } %>
