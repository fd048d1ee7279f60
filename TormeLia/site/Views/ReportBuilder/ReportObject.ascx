<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var reportObject = ViewData["reportObject"] as NorbeVex.ReportBuilder.Model.ReportObject ?? new NorbeVex.ReportBuilder.Model.ReportObject();
   var typeId = (ViewData["reportObjectTypeId"] as string ?? Request["TypeId"] ?? string.Empty).ToUpperInvariant();
   var sourceId = ViewData["reportObjectSourceId"] as string ?? reportObject.SourceId; %>
<h2><%: ViewData["reportheader"] %></h2>
<form method="post" action="<%= Url.Action("ManageReportObject", "ReportBuilder") %>">
  <input type="hidden" name="ViewId" value="<%: ViewData["viewObjectId"] %>" />
  <input type="hidden" name="ObjectId" value="<%: reportObject.ReportObjectId %>" />
  <input type="hidden" name="ReportId" value="<%: reportObject.ReportId ?? Request["ReportId"] %>" />
  <input type="hidden" name="TypeId" value="<%: typeId %>" />
  <input type="hidden" name="Ordinal" value="<%: ViewData["ordinal"] %>" />
  <label>Name <input name="ObjectName" value="<%: reportObject.Name %>" /></label>
  <label>Shown <input type="checkbox" name="status" value="1" checked="checked" /></label>
  <% if (typeId == "A0DFECED-33F3-4DE1-91C4-3203E5EB2194") { %>
  <% Html.RenderAction("GetTableSources", "TableSources", new { viewObjectId = ViewData["viewObjectId"], tableSourceId = sourceId }); %>
  <label>Rows per page <input name="RowsPerPage" value="<%: reportObject.RowsPerPage %>" /></label>
  <% } else if (typeId == "35F17E82-DC46-491F-A6E2-A874258DC135") { %>
  <label>Chart <%= Html.DropDownList("SourceId", (SelectList)ViewData["ChartDataSources"]) %></label>
  <% } else { %>
  <input type="hidden" name="SourceId" value="<%: sourceId %>" />
  <label>Content <input name="SourceName" /></label>
  <% } %>
  <input type="submit" value="Save object" />
</form>
