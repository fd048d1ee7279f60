<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<System.Collections.Generic.IEnumerable<NorbeVex.Reporting.DataSources.Model.TableSource>>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Table sources</h1>
  <%= Html.ValidationSummary() %>
  <a href="<%= Url.Action("ManageTableSources") %>">New table source</a>
  <table>
    <tr><th>Name</th><th></th><th></th></tr>
    <% foreach (var source in Model) { %>
    <tr><td><%: source.Name %></td>
      <td><a href="<%= Url.Action("ManageTableSources", new { sourceId = source.Identifier }) %>">Edit</a></td>
      <td><form method="post" action="<%= Url.Action("DeleteSource", new { sourceId = source.Identifier }) %>"><%= Html.AntiForgeryToken() %><input type="submit" value="Delete" /></form></td></tr>
    <% } %>
  </table>
</asp:Content>
