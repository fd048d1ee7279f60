<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Base fields</h1>
  <%= Html.ValidationSummary() %>
  <table>
    <tr><th>Field</th><th>Type</th><th>Column</th></tr>
    <% foreach (var field in ViewData["DicEntityFieldMetaData"] as IEnumerable<NorbeVex.Model.DataManagement.EntityFieldMetaData> ?? new NorbeVex.Model.DataManagement.EntityFieldMetaData[0]) { %>
    <tr><td><%: field.Name %></td><td><%: field.TypeID %></td><td><%: field.MappedColumnName %></td></tr>
    <% } %>
  </table>
</asp:Content>
