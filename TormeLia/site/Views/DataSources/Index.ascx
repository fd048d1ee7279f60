<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<p><%: ViewData["successMessage"] ?? TempData["statusMessage"] %></p>
<form method="get" action="<%= Url.Action("ManageDataSources", "DataSources") %>">
  <input type="hidden" name="viewObjectId" value="<%: ViewData["viewObjectId"] %>" />
  <label>Data source <%= Html.DropDownList("editDataSourceId", (SelectList)ViewData["dataSources"]) %></label>
  <input type="submit" value="Edit" />
</form>
<form method="post" action="<%= Url.Action("DeleteSource", "DataSources") %>">
  <input type="hidden" name="viewObjectId" value="<%: ViewData["viewObjectId"] %>" />
  <label>Data source <%= Html.DropDownList("deleteDataSourceId", (SelectList)ViewData["dataSources"]) %></label>
  <input type="submit" value="Delete" />
</form>
<a href="<%= Url.Action("ManageDataSources", "DataSources", new { viewObjectId = ViewData["viewObjectId"] }) %>">New data source</a>
