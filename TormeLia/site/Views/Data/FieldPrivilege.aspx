<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Field privileges</h1>
  <% Html.RenderPartial("PartialFieldPrivilege"); %>
</asp:Content>
