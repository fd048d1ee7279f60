<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Entities</h1>
  <%= Html.ValidationSummary() %>
  <table>
    <tr><th>Entity</th><th></th></tr>
    <% foreach (var entity in ViewData["EntityMetaData"] as IEnumerable<NorbeVex.Model.DataManagement.EntityMetaData> ?? new NorbeVex.Model.DataManagement.EntityMetaData[0]) { %>
    <tr><td><%: entity.EntityName %></td>
      <td><a href="<%= Url.Action("FieldList", "DataScopeRoles", new { entityId = entity.EntityIdentifier }) %>">Fields</a>
          <a href="<%= Url.Action("BaseFieldList", "DataScopeRoles", new { entityId = entity.EntityIdentifier }) %>">Base fields</a></td></tr>
    <% } %>
  </table>
</asp:Content>
