<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- The roles screens' role list (Roles and DataScopeRoles controllers). --%>
<%= Html.ValidationSummary() %>
<p><a href="<%= Url.Action("AddRoleDetails") %>">Add role</a>
<% if (ViewData["CanCopyFromParent"] as bool? == true) { %> <a href="<%= Url.Action("CopyAllRolesFromParent") %>">Copy the parent tenant's roles</a><% } %></p>
<table>
  <tr><th>Role</th><th>Description</th><th>Global</th><th>Active</th><th></th></tr>
  <% foreach (var role in ViewData["RoleDetails"] as IEnumerable<NorbeVex.Model.AccessControlManagement.Role> ?? new NorbeVex.Model.AccessControlManagement.Role[0]) { %>
  <tr><td><%: role.RoleName %></td><td><%: role.Description %></td><td><%: role.IsGlobal %></td><td><%: role.Status %></td>
    <td><a href="<%= Url.Action("RoleUpdate", new { roleId = role.RoleId }) %>">Edit</a>
        <a href="<%= Url.Action("RolePrivilegeList", new { strRoleId = role.RoleId, roleName = role.RoleName }) %>">Privileges</a>
        <a href="<%= Url.Action("ManagePrivilege", new { roleId = role.RoleId }) %>">Manage privileges</a>
        <% if (role.Status != false) { %><form method="post" action="<%= Url.Action("DeactivateRole", new { roleId = role.RoleId }) %>"><%= Html.AntiForgeryToken() %><input type="submit" value="Deactivate" /></form>
        <% } else if ((string)ViewContext.RouteData.Values["controller"] == "Roles") { %><a href="<%= Url.Action("ActivateRole", new { roleId = role.RoleId }) %>">Activate</a><% } %></td></tr>
  <% } %>
</table>
