<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Data.DataTable>" %>
<%@ Import Namespace="System.Data" %>
<%= Html.ValidationSummary() %>
<% if (Model != null) { string name = (string)ViewData["MasterDataName"]; %>
<table>
  <tr><% foreach (DataColumn column in Model.Columns) { if (column.ColumnName != "MasterDataIdentifierName") { %><th><%: column.ColumnName %></th><% } } %><th></th></tr>
  <% foreach (DataRow row in Model.Rows) { %>
  <tr>
    <% foreach (DataColumn column in Model.Columns) { if (column.ColumnName != "MasterDataIdentifierName") { %><td><%: row[column] %></td><% } } %>
    <td><a href="<%= Url.Action("MasterDataDetails", "MasterData", new { masterDataName = name, referenceId = row["MasterDataIdentifierName"] }) %>">Edit</a>
        <a href="<%= Url.Action("DeleteMasterDataDetails", "MasterData", new { masterDataName = name, referenceId = row["MasterDataIdentifierName"] }) %>">Delete</a></td>
  </tr>
  <% } %>
</table>
<% } %>
