<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var roleId = ViewData["RoleId"] as string; var roleName = ViewData["RoleName"] as string; %>
  <h1>Privileges of <%: roleName %></h1>
  <%= Html.ValidationSummary() %>
  <p><a href="<%= Url.Action("AddRolePrivilege", new { strRoleId = roleId, roleName }) %>">Add privileges</a> <a href="<%= Url.Action("RoleDetailsList") %>">Roles</a></p>
  <table>
    <tr><th>Privilege</th><th>Data scope</th><th></th></tr>
    <% foreach (var privilege in ViewData["RolePrivilegeForRole"] as IEnumerable<NorbeVex.Model.AccessControlManagement.RolePrivilege> ?? new NorbeVex.Model.AccessControlManagement.RolePrivilege[0]) { %>
    <tr><td><%: privilege.PrivilegeName %></td>
      <% if (privilege.Id == ViewData["EditRolePrivilegeId"] as string) { %>
      <td colspan="2"><form method="post" action="<%= Url.Action("UpdateRolePrivilege") %>">
        <%= Html.AntiForgeryToken() %><%= Html.Hidden("rolePrivilegeId", privilege.Id) %><%= Html.Hidden("roleId", roleId) %><%= Html.Hidden("roleName", roleName) %>
        <%= Html.DropDownList("dataScopeId", ViewData["DataScope"] as SelectList ?? new SelectList(new string[0])) %> <input type="submit" value="Save" /></form></td>
      <% } else { %>
      <td><%: privilege.DataScopeName %></td>
      <td><a href="<%= Url.Action("RolePrivilegeList", new { strRoleId = roleId, roleName, mode = "edit", rolePrivilegeId = privilege.Id, dataScopeId = privilege.DataScopeId }) %>">Edit</a>
          <form method="post" action="<%= Url.Action("DeleteRolePrivilege", new { roleId, rolePrivilegeId = privilege.Id, roleName }) %>"><%= Html.AntiForgeryToken() %><input type="submit" value="Delete" /></form></td>
      <% } %></tr>
    <% } %>
  </table>
</asp:Content>
