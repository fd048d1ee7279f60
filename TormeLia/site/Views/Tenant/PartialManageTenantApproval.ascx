<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<table>
  <tr><th>Tenant</th><th>Status</th><th></th></tr>
  <% foreach (var tenant in ViewData["TenantList"] as IEnumerable<NorbeVex.Model.TenantManagement.TenantDetails> ?? new NorbeVex.Model.TenantManagement.TenantDetails[0]) { %>
  <tr><td><%: tenant.TenantName %></td><td><%: tenant.ApprovalStatus %></td>
    <td><a href="<%= Url.Action("ApproveTenant", "Tenant", new { tenantId = tenant.TenantCode }) %>">Approve</a>
        <a href="<%= Url.Action("RejectTenant", "Tenant", new { tenantId = tenant.TenantCode }) %>">Reject</a></td></tr>
  <% } %>
</table>
