<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<NorbeVex.Model.UserManagement.LinkedTenantUsers>>" %>
<%-- Links between a tenant and a user, each answered (denied or cancelled) through RespondRequest. --%>
<table>
  <tr><th>Tenant</th><th>User</th><th>Status</th><th>Requested by</th><th>Comments</th><th>On</th><th></th></tr>
  <% foreach (var link in Model ?? new NorbeVex.Model.UserManagement.LinkedTenantUsers[0]) { %>
  <tr><td><%: link.TenantId %></td><td><%: link.UserId %></td><td><%: link.RequestStatus %></td><td><%: link.RequestedBy %></td><td><%: link.Comments %></td><td><%: link.CreatedOn %></td>
    <td><% foreach (var status in new[] { NorbeVex.Model.UserManagement.RequestStatus.Denied, NorbeVex.Model.UserManagement.RequestStatus.Cancelled }) { %>
      <form method="post" action="<%= Url.Action("RespondRequest", "TenantUserAssociation") %>">
        <%= Html.Hidden("linkedTenantUsersId", link.Id) %><%= Html.Hidden("status", status) %><%= Html.Hidden("userId", link.UserId) %><%= Html.Hidden("requestedBy", link.RequestedBy) %>
        <input type="submit" value="<%: status %>" />
      </form>
    <% } %></td></tr>
  <% } %>
</table>
