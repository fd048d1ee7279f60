<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Add privileges to <%: ViewData["RoleName"] %></h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("GetPrivilegeDetails") %>">
    <%= Html.Hidden("RoleId", ViewData["RoleId"]) %><%= Html.Hidden("RoleName", ViewData["RoleName"]) %>
    <label>Privilege <%= Html.TextBox("SearchString", ViewData["SearchString"]) %></label>
    <input type="submit" value="Search" />
  </form>
</asp:Content>
