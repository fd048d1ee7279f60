<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<% var roles = ViewData["RoleDetailsList"] as IDictionary<string, string> ?? new Dictionary<string, string>();
   var references = ViewData["ReferenceListDetails"] as IDictionary<string, string> ?? new Dictionary<string, string>(); %>
<table>
  <tr><th>User</th><th>Role</th><th>Entity</th><th>Reference</th><th>View</th><th>Add</th><th>Edit</th><th>Delete</th><th></th></tr>
  <% foreach (var permission in (ViewData["UserEntityPermission"] as IDictionary<string, NorbeVex.Model.AccessControlManagement.UserEntityPermission> ?? new Dictionary<string, NorbeVex.Model.AccessControlManagement.UserEntityPermission>()).Values) { %>
  <tr><td><%: permission.UserId %></td><td><%: permission.RoleId != null && roles.ContainsKey(permission.RoleId) ? roles[permission.RoleId] : permission.RoleId %></td><td><%: permission.EntityId %></td>
    <td><%: permission.ReferenceId != null && references.ContainsKey(permission.ReferenceId) ? references[permission.ReferenceId] : permission.ReferenceName %></td>
    <td><%: permission.ViewPermission %></td><td><%: permission.AddPermission %></td><td><%: permission.EditPermission %></td><td><%: permission.DeletePermission %></td>
    <td><a href="<%= Url.Action("UserEntityPermissionForm", "UserEntityPermission", new { userId = permission.UserId, entityId = permission.EntityId, referenceId = permission.ReferenceId, roleId = permission.RoleId }) %>">Edit</a></td></tr>
  <% } %>
</table>
<% int page = (int)ViewData["PageNumber"], size = (int)ViewData["PageSize"], total = (int)ViewData["TotalCount"]; %>
<p><%: total %> permissions, page <%: page %>
<% if (page * size < total) { %>
  <a href="<%= Url.Action("UserEntityPermissionDetails", "UserEntityPermission", new { userId = ViewData["UserIdentifier"], roleId = ViewData["RoleIdentifier"], entityId = ViewData["EntityId"], referenceId = ViewData["referenceId"], sortString = ViewData["SortString"], sortDirection = ViewData["SortDirection"], page = page + 1, pageSize = size }) %>">Next</a>
<% } %></p>
