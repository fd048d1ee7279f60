<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Entity privileges</h1>
  <form method="get" action="<%= Url.Action("ManagePrivilege", "DataScopeRoles") %>">
    <label>Role <%= Html.DropDownList("roleId", new SelectList(ViewData["Roles"] as IEnumerable<NorbeVex.Model.AccessControlManagement.Role> ?? new NorbeVex.Model.AccessControlManagement.Role[0], "RoleId", "RoleName", ViewData["SelectedRole"])) %></label>
    <label>Module <%= Html.DropDownList("moduleId", new SelectList(ViewData["Modules"] as IEnumerable<NorbeVex.Model.LicenseManagement.Module> ?? new NorbeVex.Model.LicenseManagement.Module[0], "ModuleCode", "ModuleName", ViewData["SelectedModule"])) %></label>
    <input type="submit" value="Show" />
  </form>
  <% Html.RenderPartial("PartialMangePrivilege"); %>
</asp:Content>
