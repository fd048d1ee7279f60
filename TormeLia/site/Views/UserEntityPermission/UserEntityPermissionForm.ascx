<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<form method="post" action="<%= Url.Action("UserEntityPermissionForm", "UserEntityPermission") %>">
  <%= Html.Hidden("UserEntityPermissionId", ViewData["UserEntityPermissionId"] ?? "") %>
  <label>User <%= Html.DropDownList("UserList") %></label>
  <label>Role <%= Html.DropDownList("RoleList") %></label>
  <label>Entity <%= Html.DropDownList("EntityList") %></label>
  <label>Reference <%= Html.DropDownList("ReferenceList") %></label>
  <% foreach (var permission in new[] { "ViewPermission", "AddPermission", "EditPermission", "DeletePermission" }) { %>
  <label><input type="checkbox" name="<%= permission %>" <%= ViewData[permission] as bool? == true ? "checked=\"checked\"" : "" %> /> <%= permission %></label>
  <% } %>
  <label>Other privileges <%= Html.TextBox("Privileges", string.Join(",", (ViewData["OtherPrivileges"] as IEnumerable<NorbeVex.Model.AccessControlManagement.UserEntityOtherPrivilege> ?? new NorbeVex.Model.AccessControlManagement.UserEntityOtherPrivilege[0]).Select(p => p.Privilege))) %></label>
  <input type="submit" value="Save" />
</form>
