<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Activation</h1>
  <%= Html.ValidationSummary() %>
  <a href="<%= Url.Action("LogOn", "Account") %>">Sign in</a>
</asp:Content>
