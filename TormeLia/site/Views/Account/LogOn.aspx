<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Sign in</h1>
  <%= Html.ValidationSummary() %>
  <form method="get" action="<%= Url.Action("LogOn", "Account") %>">
    <label>Company code <input name="companyCode" /></label>
    <input type="submit" value="Sign in" />
  </form>
</asp:Content>
