<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<NorbeVex.QueryBuilderLibrary.Model.QueryDetails>>" %>
<%= Html.ValidationSummary() %>
<table>
  <tr><th>Name</th><th>Description</th><th></th></tr>
  <% foreach (var q in Model) { %>
  <tr><td><%: q.Name %></td><td><%: q.Description %></td>
    <td><a href="<%= Url.Action("CopyGlobalQuery", "QueryBuilder", new { queryId = q.Identifier }) %>">Copy</a></td></tr>
  <% } %>
</table>
