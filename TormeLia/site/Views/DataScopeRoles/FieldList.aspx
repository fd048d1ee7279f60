<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Fields</h1>
  <%= Html.ValidationSummary() %>
  <p><a href="<%= Url.Action("ManageField", "DataScopeRoles", new { entityId = Request["entityId"] }) %>">Add field</a></p>
  <table>
    <tr><th>Field</th><th>Type</th><th></th></tr>
    <% foreach (var field in ViewData["DicEntityFieldMetaData"] as IEnumerable<NorbeVex.Model.DataManagement.EntityFieldMetaData> ?? new NorbeVex.Model.DataManagement.EntityFieldMetaData[0]) { %>
    <tr><td><%: field.Name %></td><td><%: field.TypeID %></td>
      <td><a href="<%= Url.Action("ManageField", "DataScopeRoles", new { fieldId = field.EntityFieldIdentifier, entityId = field.EntityId }) %>">Edit</a>
          <form method="post" action="<%= Url.Action("DeleteEntityField", "DataScopeRoles", new { fieldId = field.EntityFieldIdentifier, entityId = field.EntityId }) %>"><%= Html.AntiForgeryToken() %><input type="submit" value="Delete" /></form></td></tr>
    <% } %>
  </table>
</asp:Content>
