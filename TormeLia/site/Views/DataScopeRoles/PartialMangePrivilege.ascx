<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- A role's privileges on a module's entities: per entity and access (View_, Add_, Edit_, Delete_) a data scope
     ("-1": none) and a check box, then the entity's other privileges (privilege id + entity id). --%>
<%= Html.ValidationSummary() %>
<% var scopes = ViewData["EntityDataScope"] as IDictionary<string, Dictionary<string, NorbeVex.Model.AccessControlManagement.DataScope>> ?? new Dictionary<string, Dictionary<string, NorbeVex.Model.AccessControlManagement.DataScope>>();
   var others = ViewData["EntityPrivileges"] as IDictionary<string, Dictionary<string, NorbeVex.Model.AccessControlManagement.EntityPrivilege>> ?? new Dictionary<string, Dictionary<string, NorbeVex.Model.AccessControlManagement.EntityPrivilege>>();
   var granted = (ViewData["RolePrivilege"] as IDictionary<string, NorbeVex.Model.AccessControlManagement.RolePrivilege> ?? new Dictionary<string, NorbeVex.Model.AccessControlManagement.RolePrivilege>()).Values;
   Func<string, string, MvcHtmlString> privilegeField = (field, entityId) => {
       var current = granted.FirstOrDefault(p => p.PrivilegeId == field);
       var choices = new[] { new SelectListItem { Value = "-1", Text = "-" } }.Concat(new SelectList(scopes.ContainsKey(entityId) ? scopes[entityId].Values : Enumerable.Empty<NorbeVex.Model.AccessControlManagement.DataScope>(), "Id", "Name", current != null ? current.DataScopeId : null));
       return MvcHtmlString.Create(Html.DropDownList(field, choices).ToString() + Html.Hidden("hf" + field, current != null ? current.Id : ""));
   }; %>
<form method="post" action="<%= Url.Action("ManagePrivilege", "DataScopeRoles") %>">
  <%= Html.Hidden("RoleName", ViewData["SelectedRole"]) %><%= Html.Hidden("ModuleName", ViewData["SelectedModule"]) %>
  <table>
    <tr><th>Entity</th><th>View</th><th>Add</th><th>Edit</th><th>Delete</th><th>Other privileges</th></tr>
    <% foreach (var entity in ViewData["DictEntityMetaData"] as IEnumerable<NorbeVex.Model.DataManagement.EntityMetaData> ?? new NorbeVex.Model.DataManagement.EntityMetaData[0]) { var id = entity.EntityIdentifier; %>
    <tr><td><%: entity.EntityName %></td>
      <% foreach (var access in new[] { "View", "Add", "Edit", "Delete" }) { %>
      <td><%= Html.CheckBox(access + "Checkbox" + id, granted.Any(p => p.PrivilegeId == access + "_" + id)) %><%= privilegeField(access + "_" + id, id) %></td>
      <% } %>
      <td><% if (others.ContainsKey(id)) foreach (var other in others[id].Values) { %>
        <label><%= Html.CheckBox("PrivilegeCheckbox" + other.PrivilegeId, granted.Any(p => p.PrivilegeId == other.PrivilegeId)) %> <%: other.PrivilegeId %></label><%= privilegeField(other.PrivilegeId + id, id) %>
      <% } %></td></tr>
    <% } %>
  </table>
  <input type="submit" value="Save" />
</form>
