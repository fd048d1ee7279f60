<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var queries = ViewData["QueryList"] as System.Collections.Generic.List<NorbeVex.QueryBuilderLibrary.Model.QueryDetails>; %>
  <h1>Queries</h1>
  <%= Html.ValidationSummary() %>
  <a href="<%= Url.Action("ManageQuery", new { QueryType = NorbeVex.QueryBuilderLibrary.Model.QueryTypes.DatascopeQuery }) %>">New query</a>
  <a href="<%= Url.Action("ManageQuery", new { QueryType = NorbeVex.QueryBuilderLibrary.Model.QueryTypes.ReportQuery }) %>">New report query</a>
  <a href="<%= Url.Action("CopyAllQueriesFromParent") %>">Copy all queries from the parent tenant</a>
  <table>
    <tr><th>Name</th><th>Description</th><th>Type</th><th></th><th></th><th></th><th></th></tr>
    <% if (queries != null) foreach (var q in queries) { %>
    <tr><td><%: q.Name %></td><td><%: q.Description %></td><td><%: q.QueryType %></td>
      <td><a href="<%= Url.Action("ManageQuery", new { queryId = q.Identifier, QueryType = q.QueryType }) %>">Edit</a></td>
      <td><a href="<%= Url.Action("PreviewQueryResult", new { queryId = q.Identifier }) %>">Run</a></td>
      <td><a href="<%= Url.Action("QueryRelations", new { parentQueryId = q.Identifier }) %>">Relations</a></td>
      <td><a href="<%= Url.Action("DeleteQuery", new { queryId = q.Identifier }) %>">Delete</a></td></tr>
    <% } %>
  </table>
  <form method="post" action="<%= Url.Action("CopyQuery") %>">
    <label>Query <%= Html.DropDownList("queryId", new SelectList(queries ?? new System.Collections.Generic.List<NorbeVex.QueryBuilderLibrary.Model.QueryDetails>(), "Identifier", "Name")) %></label>
    <label>New name <input name="queryName" /></label>
    <label>Description <input name="queryDescription" /></label>
    <input type="submit" value="Copy" />
  </form>
  <h2>Global queries</h2>
  <% Html.RenderAction("GlobalQueries"); %>
</asp:Content>
