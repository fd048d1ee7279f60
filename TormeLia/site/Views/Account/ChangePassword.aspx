<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Change password</h1>
  <p><%: TempData["Success"] %></p>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("ChangePassword", "Account") %>">
    <label>Current password <input type="password" name="currentPassword" /></label>
    <label>New password <input type="password" name="newPassword" /></label>
    <label>Confirm password <input type="password" name="confirmPassword" /></label>
    <input type="submit" value="Change password" />
  </form>
</asp:Content>
