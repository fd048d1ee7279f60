<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var source = ViewData["dataSource"] as NorbeVex.Reporting.DataSources.Model.DataSource;
   var content = ViewData["sourceContentModel"] as NorbeVex.Reporting.DataSources.Model.ViewModel.SourceContentViewModel; %>
<p><%: ViewData["statusMessage"] %></p>
<form method="post" action="<%= Url.Action("ManageDataSources", "DataSources") %>">
  <%= Html.Hidden("DataSource_Id", source != null ? source.Id : null) %>
  <%= Html.Hidden("SourceContent_Id", source != null ? source.SourceContentId : null) %>
  <label>Name <%= Html.TextBox("DataSource_Name", source != null ? source.Name : null) %></label>
  <label>Content type <%= Html.DropDownList("SourceContentTypes") %></label>
  <label>Built-in query <%= Html.DropDownList("BuiltInQuerySources") %></label>
  <label>Content (text or stored procedure) <%= Html.TextArea("SourceContent", content != null ? content.SourceContent : null) %></label>
  <% if (content != null && content.parameters != null) { ViewData["parameters"] = content.parameters; Html.RenderPartial("SourceContentParameters"); } %>
  <input type="submit" value="Save" />
</form>
<form method="get" action="<%= Url.Action("FetchSourceParameters", "DataSources") %>">
  <input type="hidden" name="viewObjectId" value="<%: ViewData["viewObjectId"] %>" />
  <label>Content <textarea name="paramSourceContent"></textarea></label>
  <label>Content type <%= Html.DropDownList("ContentType", (SelectList)ViewData["SourceContentTypes"]) %></label>
  <input type="submit" value="Find parameters" />
</form>
