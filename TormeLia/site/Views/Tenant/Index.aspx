<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Tenants</h1>
  <p><%: TempData["Message"] %> <%: TempData["Success"] %> <%: TempData["Error"] %></p>
  <%= Html.ValidationSummary() %>
  <form method="get" action="<%= Url.Action("Index", "Tenant") %>">
    <label>Search <%= Html.TextBox("SearchText") %></label>
    <label>Package <%= Html.TextBox("PackageId") %></label>
    <label>Type <%= Html.TextBox("TenantType") %></label>
    <% foreach (var filter in new[] { "OnlyActive", "OnlyDeactivated", "OnlyTrial", "OnlySelfRegistered", "IsNew", "HasOverdue", "HasChildTenants", "HasAutoDebit", "WithoutPaymentAccount" }) { %>
    <label><input type="checkbox" name="<%= filter %>" value="true" <%= Request.QueryString[filter] == "true" ? "checked=\"checked\"" : "" %> /> <%= filter %></label>
    <% } %>
    <label>Page <%= Html.TextBox("PageNo", Request.QueryString["PageNo"] ?? "1") %></label>
    <label>Page size <%= Html.TextBox("PageSize", Request.QueryString["PageSize"] ?? "10") %></label>
    <input type="submit" value="Search" />
  </form>
  <p><a href="<%= Url.Action("ManageTenant", "Tenant") %>">Add tenant</a> <a href="<%= Url.Action("ManageTenantApproval", "Tenant") %>">Approvals</a> <%: ViewData["TotalCount"] %> tenants</p>
  <table>
    <tr><th>Tenant</th><th>Package</th><th>Users</th><th>Online</th><th>Child tenants</th><th>Overdue</th><th>Partition</th><th></th></tr>
    <% foreach (var item in ViewData["TenantDetails"] as IEnumerable<TormeLia.Models.TenantViewModel> ?? new TormeLia.Models.TenantViewModel[0]) { var code = item.TenantDetails.TenantCode; %>
    <tr><td><%: item.TenantDetails.TenantName %></td><td><%: item.License != null ? item.License.PackageName : "" %></td>
      <td><%: item.TotalUsers %></td><td><%: item.OnlineUsers %></td><td><%: item.TotalChildTenants %></td><td><%: item.OverallOverdue %></td><td><%: item.DataPartitionName %></td>
      <td><a href="<%= Url.Action("ManageTenant", "Tenant", new { tenantId = code }) %>">Edit</a>
          <a href="<%= Url.Action("TenantRelations", "Tenant", new { parentTenantID = code, parentTenantName = item.TenantDetails.TenantName }) %>">Relations</a>
          <a href="<%= Url.Action("ManageTax", "Tenant", new { TenantId = code }) %>">Taxes</a>
          <a href="<%= Url.Action(item.TenantDetails.Status == true ? "DeActivateTenant" : "ActivateTenant", "Tenant", new { tenantId = code }) %>"><%: item.TenantDetails.Status == true ? "Deactivate" : "Activate" %></a></td></tr>
    <% } %>
  </table>
  <h2>Waiting for approval</h2>
  <table>
    <% foreach (var waiting in ViewData["WaitingTenants"] as IDictionary<string, NorbeVex.Model.TenantManagement.Tenant> ?? new Dictionary<string, NorbeVex.Model.TenantManagement.Tenant>()) { %>
    <tr><td><%: waiting.Value.TenantDetails.TenantName %></td><td><%: waiting.Value.TenantDetails.ApprovalStatus %></td>
      <td><a href="<%= Url.Action("ActivateSelfRegisteredTenant", "Tenant", new { tenantId = waiting.Key }) %>">Activate</a>
          <a href="<%= Url.Action("RejectTenant", "Tenant", new { tenantId = waiting.Key, redirect = true }) %>">Reject</a></td></tr>
    <% } %>
  </table>
</asp:Content>
