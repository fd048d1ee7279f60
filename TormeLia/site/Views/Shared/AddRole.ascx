<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.Model.AccessControlManagement.Role>" %>
<%= Html.ValidationSummary() %>
<form method="post" action="<%= Url.Action("AddRoleDetails") %>">
  <label>Name <%= Html.TextBox("RoleName", Model.RoleName) %></label>
  <label>Description <%= Html.TextBox("Description", Model.Description) %></label>
  <label><input type="checkbox" name="IsGlobalRole" value="true" /> Global role of the services</label>
  <% foreach (var service in ViewData["ServiceList"] as IEnumerable<NorbeVex.Model.LicenseManagement.Service> ?? new NorbeVex.Model.LicenseManagement.Service[0]) { %>
  <label><input type="checkbox" name="roleService" value="<%: service.ServiceCode %>" /> <%: service.ServiceName %></label>
  <% } %>
  <input type="submit" value="Add" />
</form>
