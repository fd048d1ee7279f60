<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- A role's view and edit privileges on an entity's fields (ViewField_/EditField_ with a data scope, "-1": none); posted to the controller that shows it (DataScopeRoles or Data). --%>
<%= Html.ValidationSummary() %>
<% var scopes = ViewData["DataScope"] as IEnumerable<NorbeVex.Model.AccessControlManagement.DataScope> ?? new NorbeVex.Model.AccessControlManagement.DataScope[0];
   var granted = (ViewData["RolePrivilege"] as IDictionary<string, NorbeVex.Model.AccessControlManagement.RolePrivilege> ?? new Dictionary<string, NorbeVex.Model.AccessControlManagement.RolePrivilege>()).Values; %>
<form method="post" action="<%= Url.Action("FieldPrivilegeDetails") %>">
  <%= Html.Hidden("hfEntityid", ViewData["strEntityid"]) %><%= Html.Hidden("hfmoduleId", ViewData["moduleId"]) %>
  <label>Role <%= Html.DropDownList("RoleName", new SelectList(ViewData["Roles"] as IEnumerable<NorbeVex.Model.AccessControlManagement.Role> ?? new NorbeVex.Model.AccessControlManagement.Role[0], "RoleId", "RoleName", ViewData["SelectedRole"])) %></label>
  <table>
    <tr><th>Field</th><th>View</th><th>Edit</th></tr>
    <% foreach (var field in ViewData["DicEntityFieldMetaData"] as IEnumerable<NorbeVex.Model.DataManagement.EntityFieldMetaData> ?? new NorbeVex.Model.DataManagement.EntityFieldMetaData[0]) { %>
    <tr><td><%: field.Name %></td>
      <% foreach (var access in new[] { "View", "Edit" }) { var current = granted.FirstOrDefault(p => p.PrivilegeId == access + "Field_" + field.EntityFieldIdentifier); %>
      <td><%= Html.CheckBox(access + "Checkbox" + field.EntityFieldIdentifier, current != null) %>
          <%= Html.DropDownList(access + "Field_" + field.EntityFieldIdentifier, new[] { new SelectListItem { Value = "-1", Text = "-" } }.Concat(new SelectList(scopes, "Id", "Name", current != null ? current.DataScopeId : null))) %></td>
      <% } %></tr>
    <% } %>
  </table>
  <input type="submit" value="Save" />
</form>
