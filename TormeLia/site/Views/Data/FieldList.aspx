<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Model.DataManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% string entityId = Request["entityId"]; %>
  <h1>Extended fields of <%: ViewData["EntityName"] %></h1>
  <p><%: TempData["Error"] %></p>
  <%= Html.ValidationSummary() %>
  <p>
    <a href="<%= Url.Action("ManageField", new { entityId }) %>">Add field</a>
    <a href="<%= Url.Action("BaseFieldList", new { entityId }) %>">Base fields</a>
    <% if ((string)ViewData["CheckExtendedFields"] == "false") { %>
    <a href="<%= Url.Action("CopyParentExtendedFields", new { entityId }) %>">Copy the parent's extended fields</a>
    <% } %>
    <a href="<%= Url.Action("EntityList") %>">Entities</a>
  </p>
  <table>
    <tr><th>Name</th><th>Type</th><th>Length</th><th>Unique</th><th></th></tr>
    <% foreach (var field in (ViewData["DicEntityFieldMetaData"] as List<EntityFieldMetaData>) ?? new List<EntityFieldMetaData>()) { %>
    <tr>
      <td><%: field.Name %></td><td><%: field.TypeID %></td><td><%: field.Length %></td><td><%: field.IsUnique %></td>
      <td><% if (field.TenantId == (string)ViewData["TenantId"]) { %>
        <a href="<%= Url.Action("ManageField", new { fieldId = field.EntityFieldIdentifier, entityId }) %>">Edit</a>
        <a href="<%= Url.Action("DeleteEntityField", new { fieldId = field.EntityFieldIdentifier, entityId, name = field.Name }) %>">Delete</a>
      <% } %></td>
    </tr>
    <% } %>
  </table>
  <% if (TempData["CanUseDisplayColumnName"] is bool && (bool)TempData["CanUseDisplayColumnName"] && ViewData["FieldMetaData"] != null) { %>
  <form method="post" action="<%= Url.Action("AddDisplayColumnName") %>">
    <input type="hidden" name="entityId" value="<%: entityId %>" />
    <label>Display column <%= Html.DropDownList("DisplayColumnName", (IEnumerable<SelectListItem>)ViewData["FieldMetaData"]) %></label>
    <input type="submit" value="Save" />
  </form>
  <% } %>
</asp:Content>
