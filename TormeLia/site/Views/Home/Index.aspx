<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Home</h1>
  <p>Signed in as <%: NorbeVex.Library.UserIdentity.Name %></p>
  <a href="<%= Url.Action("LogOff", "Account") %>">Sign out</a>
</asp:Content>
