<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.Model.AccessControlManagement.Role>" %>
<%= Html.ValidationSummary() %>
<form method="post" action="<%= Url.Action("RoleUpdate") %>">
  <%= Html.Hidden("RoleId", Model.RoleId) %>
  <label>Name <%= Html.TextBox("RoleName", Model.RoleName) %></label>
  <label>Description <%= Html.TextBox("Description", Model.Description) %></label>
  <p>Services: <%: string.Join(", ", ViewData["RoleServices"] as string[] ?? new string[0]) %></p>
  <input type="submit" value="Save" />
</form>
