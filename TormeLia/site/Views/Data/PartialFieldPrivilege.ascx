<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="NorbeVex.Model.AccessControlManagement" %>
<%@ Import Namespace="NorbeVex.Model.DataManagement" %>
<% var assigned = (ViewData["RolePrivilege"] as Dictionary<string, RolePrivilege> ?? new Dictionary<string, RolePrivilege>()).Values;
   var scopes = ViewData["DataScope"] as List<DataScope> ?? new List<DataScope>();
   string role = ViewData["SelectedRole"] as string; %>
<%= Html.ValidationSummary() %>
<form method="get" action="<%= Url.Action("FieldPrivilege") %>">
  <input type="hidden" name="entityId" value="<%: ViewData["strEntityid"] %>" />
  <input type="hidden" name="moduleid" value="<%: ViewData["moduleId"] %>" />
  <select name="roleId">
    <% foreach (var r in ViewData["Roles"] as List<Role> ?? new List<Role>()) { %>
    <option value="<%: r.RoleId %>" <%= r.RoleId == role ? "selected=\"selected\"" : "" %>><%: r.RoleName %></option>
    <% } %>
  </select>
  <input type="submit" value="Show the role's field privileges" />
</form>
<form method="post" action="<%= Url.Action("FieldPrivilegeDetails") %>">
  <input type="hidden" name="hfEntityid" value="<%: ViewData["strEntityid"] %>" />
  <input type="hidden" name="hfmoduleId" value="<%: ViewData["moduleId"] %>" />
  <input type="hidden" name="RoleName" value="<%: role %>" />
  <table>
    <tr><th>Field</th><th>View</th><th>View scope</th><th>Edit</th><th>Edit scope</th></tr>
    <% foreach (var field in ViewData["DicEntityFieldMetaData"] as List<EntityFieldMetaData> ?? new List<EntityFieldMetaData>()) { %>
    <tr>
      <td><%: field.Name %></td>
      <% foreach (var kind in new[] { "View", "Edit" }) {
           string privilegeId = kind + "Field_" + field.EntityFieldIdentifier;
           var granted = assigned.FirstOrDefault(x => x.PrivilegeId == privilegeId); %>
      <td><input type="checkbox" name="<%: kind %>Checkbox<%: field.EntityFieldIdentifier %>" value="true" <%= granted != null ? "checked=\"checked\"" : "" %> />
          <input type="hidden" name="<%: kind %>Checkbox<%: field.EntityFieldIdentifier %>" value="false" /></td>
      <td><select name="<%: privilegeId %>">
        <% foreach (var scope in scopes) { %>
        <option value="<%: scope.Id %>" <%= granted != null && (granted.DataScopeId ?? "-1") == scope.Id ? "selected=\"selected\"" : "" %>><%: scope.Name %></option>
        <% } %>
      </select></td>
      <% } %>
    </tr>
    <% } %>
  </table>
  <input type="submit" value="Assign" />
</form>
