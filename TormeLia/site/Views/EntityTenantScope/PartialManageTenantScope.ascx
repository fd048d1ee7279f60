<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<% var scopes = ViewData["EntityTenantScopeList"] as IDictionary<string, NorbeVex.Model.AccessControlManagement.EntityTenantScope> ?? new Dictionary<string, NorbeVex.Model.AccessControlManagement.EntityTenantScope>();
   var tenantScopes = ViewData["TenantScopeList"] as IEnumerable<NorbeVex.Model.AccessControlManagement.TenantScope> ?? new NorbeVex.Model.AccessControlManagement.TenantScope[0]; %>
<form method="post" action="<%= Url.Action("UpdateTenantScope", "EntityTenantScope") %>">
  <%= Html.Hidden("TenantName", ViewData["SelectedTenantId"]) %><%= Html.Hidden("ModuleName", ViewData["SelectedModuleId"]) %>
  <table>
    <tr><th>Entity</th><th>View</th><th>Edit</th><th>Delete</th></tr>
    <% foreach (var entity in ViewData["DictEntityMetaData"] as IEnumerable<NorbeVex.Model.DataManagement.EntityMetaData> ?? new NorbeVex.Model.DataManagement.EntityMetaData[0]) {
         var id = entity.EntityIdentifier;
         NorbeVex.Model.AccessControlManagement.EntityTenantScope scope;
         scopes.TryGetValue(id, out scope); %>
    <tr><td><%: entity.EntityName %></td>
      <% foreach (var access in new[] { "view", "edit", "delete" }) {
           string selected = scope == null ? null : access == "view" ? scope.ViewTenantScopeId : access == "edit" ? scope.EditTenantScopeId : scope.DeleteTenantScopeId;
           string tenants = scope == null ? null : access == "view" ? scope.ViewSelectiveTenant : access == "edit" ? scope.EditSelectiveTenant : scope.DeleteSelectiveTenant; %>
      <td><%= Html.DropDownList("ddl_" + access + "_" + id, new SelectList(tenantScopes, "Id", "Name", selected)) %>
          <label>Tenants <%= Html.TextBox("hdn_" + access + "_" + id, tenants) %></label>
          <a href="<%= Url.Action("PopulateTenant", "EntityTenantScope", new { tenantId = ViewData["SelectedTenantId"], selectedTenetIds = tenants, entityId = "ddl_" + access + "_" + id }) %>">Tenants</a></td>
      <% } %></tr>
    <% } %>
  </table>
  <input type="submit" value="Save" />
</form>
