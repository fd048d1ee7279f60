<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Model.DataManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Base fields of <%: ViewData["EntityName"] %></h1>
  <%= Html.ValidationSummary() %>
  <p><a href="<%= Url.Action("FieldList", new { entityId = Request["entityId"] }) %>">Extended fields</a></p>
  <table>
    <tr><th>Name</th><th>Type</th><th>Length</th><th>Column</th></tr>
    <% foreach (var field in (ViewData["DicEntityFieldMetaData"] as List<EntityFieldMetaData>) ?? new List<EntityFieldMetaData>()) { %>
    <tr><td><%: field.Name %></td><td><%: field.TypeID %></td><td><%: field.Length %></td><td><%: field.MappedColumnName %></td></tr>
    <% } %>
  </table>
</asp:Content>
