<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Entity permissions</h1>
  <form method="get" action="<%= Url.Action("UserEntityPermissionDetails", "UserEntityPermission") %>">
    <label>User <input name="userId" /></label>
    <label>Role <input name="roleId" /></label>
    <label>Entity <input name="entityId" /></label>
    <label>Reference <input name="referenceId" /></label>
    <input type="submit" value="Search" />
  </form>
  <a href="<%= Url.Action("UserEntityPermissionForm", "UserEntityPermission") %>">Add a permission</a>
</asp:Content>
