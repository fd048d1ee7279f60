<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.Model.AccessControlManagement.EntityTenantScope>" %>
<% var selected = (ViewData["SelectedTenantDetails"] as string ?? "").Split(','); %>
<table>
  <tr><th></th><th>Tenant</th><th>Code</th></tr>
  <% foreach (var tenant in ViewData["TenantDetails"] as IDictionary<string, NorbeVex.Model.TenantManagement.TenantDetails> ?? new Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails>()) { %>
  <tr><td><input type="checkbox" name="<%: ViewData["EntityId"] %>" value="<%: tenant.Key %>" <%= selected.Contains(tenant.Key) ? "checked=\"checked\"" : "" %> /></td><td><%: tenant.Value.TenantName %></td><td><%: tenant.Key %></td></tr>
  <% } %>
</table>
