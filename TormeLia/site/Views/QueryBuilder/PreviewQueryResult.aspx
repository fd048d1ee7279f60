<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<System.Data.DataTable>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var query = ViewData["queryDetails"] as NorbeVex.QueryBuilderLibrary.Model.QueryDetails;
     var variables = ViewData["dynamicVariables"] as System.Collections.Generic.Dictionary<string, string>;
     var queryId = ViewData["queryId"] as string; %>
  <h1><%: query != null ? query.Name : queryId %></h1>
  <% if (!(bool)ViewData["hideSettings"]) { %>
  <form method="get" action="<%= Url.Action("PreviewQueryResult") %>">
    <input type="hidden" name="queryId" value="<%: queryId %>" />
    <% int i = 0; if (variables != null) foreach (var variable in variables) { %>
    <input type="hidden" name="dynamicVariables[<%= i %>].Name" value="<%: variable.Key %>" />
    <label><%: variable.Key %> (<%: variable.Value %>) <input name="dynamicVariables[<%= i++ %>].Value" /></label>
    <% } %>
    <label>Rows from <input name="querySearchCondition.RecordStart" value="0" /></label>
    <label>to <input name="querySearchCondition.RecordEnd" value="50" /></label>
    <input type="submit" value="Run" />
  </form>
  <a href="<%= Url.Action("ExportSavedQuery", new { QueryList = queryId, exportType = NorbeVex.Util.Library.Export.ExportFormat.PDF }) %>">PDF</a>
  <a href="<%= Url.Action("ExportSavedQuery", new { QueryList = queryId, exportType = NorbeVex.Util.Library.Export.ExportFormat.CSVNative }) %>">CSV</a>
  <a href="<%= Url.Action("PreviewRenderChart", new { queryId }) %>">Chart</a>
  <% } %>
  <% Html.RenderPartial("QueryResult", Model); %>
</asp:Content>
