<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var relations = ViewData["QueryRelationList"] as System.Collections.Generic.IEnumerable<NorbeVex.QueryBuilderLibrary.Model.QueryRelation>;
   var queries = ViewData["RelatedQueriesList"] as System.Collections.Generic.Dictionary<string, NorbeVex.QueryBuilderLibrary.Model.QueryDetails>; %>
<%= Html.ValidationSummary() %>
<table>
  <tr><th>Name</th><th>Related query</th><th>Type</th><th></th><th></th></tr>
  <% if (relations != null) foreach (var r in relations) { %>
  <tr><td><%: r.Name %></td><td><%: queries != null && r.RelatedQueryId != null && queries.ContainsKey(r.RelatedQueryId) ? queries[r.RelatedQueryId].Name : r.RelatedQueryId %></td><td><%: r.RelationType %></td>
    <td><a href="<%= Url.Action("ManageQueryRelation", "QueryBuilder", new { queryRelationId = r.Id, parentQueryId = r.ParentQueryId }) %>">Edit</a></td>
    <td><form method="post" action="<%= Url.Action("DeleteQueryRelation", "QueryBuilder") %>"><input type="hidden" name="queryRelationId" value="<%: r.Id %>" /><input type="submit" value="Delete" /></form></td></tr>
  <% } %>
</table>
