<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1><%: ViewData["FormMode"] %> query</h1>
  <%= Html.ValidationSummary() %>
  <% Html.RenderPartial("QueryGenerator"); %>
  <a href="<%= Url.Action("Index") %>">Queries</a>
</asp:Content>
