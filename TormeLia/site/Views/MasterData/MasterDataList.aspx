<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1><%: ViewData["MasterDataName"] %></h1>
  <p><%: ViewData["Success"] %></p>
  <p><a href="<%= Url.Action("MasterDataDetails", new { masterDataName = ViewData["MasterDataName"] }) %>">Add</a></p>
  <% Html.RenderPartial("MasterDataGrid", ViewData["MasterDataList"]); %>
</asp:Content>
