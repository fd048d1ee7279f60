<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- A module feature's privileges: checked ones are added to or deleted from the role (a JSON answer). --%>
<%= Html.ValidationSummary() %>
<form method="post" action="<%= Url.Action("AddPrivilegesToRole", "Roles") %>">
  <%= Html.Hidden("roleId", Request["roleId"]) %><%= Html.Hidden("tenantId", Request["tenantId"]) %>
  <table>
    <tr><th></th><th>Privilege</th><th>Description</th></tr>
    <% foreach (var privilege in (ViewData["PrivilegeList"] as IDictionary<string, NorbeVex.Model.AccessControlManagement.Privilege> ?? new Dictionary<string, NorbeVex.Model.AccessControlManagement.Privilege>()).Values) { %>
    <tr><td><input type="checkbox" name="privilegeIds" value="<%: privilege.Id %>" /></td><td><%: privilege.Name %></td><td><%: privilege.Description %></td></tr>
    <% } %>
  </table>
  <input type="submit" value="Add to the role" />
  <input type="submit" value="Delete from the role" formaction="<%= Url.Action("DeletePrivilegesFromRole", "Roles") %>" />
</form>
