<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Chart of the query</h1>
  <a href="<%= Url.Action("ExcecutePagedQuery", new { queryId = ViewData["queryId"] }) %>">Chart data</a>
  <form method="post" action="<%= Url.Action("SaveAsChart") %>">
    <input type="hidden" name="queryId" value="<%: ViewData["queryId"] %>" />
    <label>Chart name <input name="chartName" /></label>
    <label>Chart options <textarea name="chartOptions">{"type":"<%: ViewData["chart.type"] %>","theme":"<%: ViewData["chart.theme"] %>"}</textarea></label>
    <input type="submit" value="Save as chart" />
  </form>
</asp:Content>
