<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<label>Table source <%= Html.DropDownList("SourceId", (SelectList)ViewData["TableSourcesList"]) %></label>
