<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- Privileges found for a role, each added with the data scope chosen beside it. --%>
<%= Html.ValidationSummary() %>
<form method="post" action="<%= Url.Action("AddRolePrivilege") %>">
  <%= Html.Hidden("RoleId", ViewData["RoleId"]) %><%= Html.Hidden("RoleName", ViewData["RoleName"]) %>
  <table>
    <tr><th></th><th>Privilege</th><th>Description</th><th>Data scope</th></tr>
    <% foreach (var privilege in ViewData["NewPrivileges"] as IEnumerable<NorbeVex.Model.AccessControlManagement.Privilege> ?? new NorbeVex.Model.AccessControlManagement.Privilege[0]) { %>
    <tr><td><input type="checkbox" name="privilege" value="<%: privilege.Id %>" /></td><td><%: privilege.Name %></td><td><%: privilege.Description %></td>
      <td><%= Html.DropDownList("DataScope_" + privilege.Id, ViewData["DataScope_" + privilege.Id] as SelectList ?? new SelectList(new string[0]), "") %></td></tr>
    <% } %>
  </table>
  <input type="submit" value="Add" />
</form>
