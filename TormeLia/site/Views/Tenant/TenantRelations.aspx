<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var parentId = ViewData["ParentTenantID"] as string; var parentName = ViewData["ParentTenantName"] as string; %>
  <h1>Relations of <%: parentName %></h1>
  <p><%: TempData["statusMsg"] %></p>
  <%= Html.ValidationSummary() %>
  <table>
    <tr><th>Child tenant</th><th>Relation</th><th></th></tr>
    <% foreach (var relation in ViewData["TenantRelations"] as IEnumerable<NorbeVex.Model.TenantManagement.TenantRelation> ?? new NorbeVex.Model.TenantManagement.TenantRelation[0]) { %>
    <tr><td><%: relation.ChildTenantId %></td><td><%: relation.RelationTypeName %></td>
      <td><a href="<%= Url.Action("TenantRelations", "Tenant", new { parentTenantID = parentId, parentTenantName = parentName, editRelationID = relation.ID }) %>">Edit</a>
          <a href="<%= Url.Action("TenantRelations", "Tenant", new { parentTenantID = parentId, parentTenantName = parentName, deleteTenantRelationId = relation.ID }) %>">Delete</a></td></tr>
    <% } %>
  </table>
  <form method="post" action="<%= Url.Action("TenantRelations", "Tenant") %>">
    <%= Html.Hidden("ParentTenantID", parentId) %><%= Html.Hidden("ParentTenantName", parentName) %><%= Html.Hidden("RelationID", ViewData["RelationID"]) %>
    <label>Tenant <%= Html.DropDownList("TenantList", (IEnumerable<SelectListItem>)ViewData["TenantList"]) %></label>
    <label>Relation <%= Html.DropDownList("TenantRelationTypes", (IEnumerable<SelectListItem>)ViewData["TenantRelationTypes"]) %></label>
    <input type="image" name="Save" alt="Save" /> <input type="image" name="Cancel" alt="Cancel" />
  </form>
</asp:Content>
