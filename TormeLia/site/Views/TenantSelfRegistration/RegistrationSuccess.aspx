<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Registered</h1>
  <p>Your company is registered. Sign in when you have its activation.</p>
  <a href="<%= Url.Action("LogOn", "Account") %>">Sign in</a>
</asp:Content>
