<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Model.DataManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Entities</h1>
  <p><%: TempData["Success"] %> <%: TempData["Error"] %></p>
  <%= Html.ValidationSummary() %>
  <p>
    <a href="<%= Url.Action("AddVirtualEntity") %>">Add virtual entity</a>
    <% if ((string)ViewData["HasExtendedFields"] == "false") { %>
    <a href="<%= Url.Action("CopyAllParentExtendedFields") %>">Copy the parent's extended fields</a>
    <a href="<%= Url.Action("CopyVirtualEntity") %>">Copy the parent's virtual entities</a>
    <% } %>
  </p>
  <table>
    <tr><th>Entity</th><th>Fields</th><th>Validation rule</th><th>Preprocess rule</th><th></th></tr>
    <% var validation = ViewBag.EntityValidationRules as Dictionary<string, bool>;
       var preprocess = ViewBag.EntityPreprocessRules as Dictionary<string, bool>;
       foreach (var entity in (ViewData["EntityMetaData"] as List<EntityMetaData>) ?? new List<EntityMetaData>()) { %>
    <tr>
      <td><%: entity.EntityName %></td>
      <td><a href="<%= Url.Action("FieldList", new { entityId = entity.EntityIdentifier }) %>">Extended fields</a>
          <a href="<%= Url.Action("BaseFieldList", new { entityId = entity.EntityIdentifier }) %>">Base fields</a></td>
      <td><a href="<%= Url.Action("ManageEntityRule", new { entityIdentifier = entity.EntityIdentifier, ruleType = "Validation" }) %>"><%: validation != null && validation.ContainsKey(entity.EntityIdentifier) && validation[entity.EntityIdentifier] ? "Edit" : "Add" %></a></td>
      <td><a href="<%= Url.Action("ManageEntityRule", new { entityIdentifier = entity.EntityIdentifier, ruleType = "Preprocessor" }) %>"><%: preprocess != null && preprocess.ContainsKey(entity.EntityIdentifier) && preprocess[entity.EntityIdentifier] ? "Edit" : "Add" %></a></td>
      <td><% if (entity.TenantId == (string)ViewData["TenantId"]) { %><a href="<%= Url.Action("DeleteVirtualEntity", new { entityId = entity.EntityIdentifier, entityName = entity.EntityName }) %>">Delete</a><% } %></td>
    </tr>
    <% } %>
  </table>
</asp:Content>
