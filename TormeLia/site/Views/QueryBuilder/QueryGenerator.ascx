<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<form method="post" action="<%= Url.Action("SaveQuery", "QueryBuilder") %>">
  <%= Html.Hidden("queryId") %>
  <%= Html.Hidden("queryType", ViewData["QueryType"] ?? NorbeVex.QueryBuilderLibrary.Model.QueryTypes.DatascopeQuery) %>
  <label>Name <%= Html.TextBox("queryName") %></label>
  <label>Description <%= Html.TextBox("queryDescription") %></label>
  <label>Render as <%= Html.DropDownList("renderMode", new SelectList(Enum.GetNames(typeof(NorbeVex.QueryBuilderLibrary.Model.QueryRenderMode)))) %></label>
  <label>Global <%= Html.CheckBox("isglobal", ViewData["IsGlobalQuery"] as bool? ?? false) %></label>
  <label>Module <%= Html.DropDownList("queryInfo.ModuleId", (System.Collections.Generic.IEnumerable<SelectListItem>)ViewData["ModuleList"]) %></label>
  <label>Primary entity <%= Html.TextBox("queryInfo.PrimaryEntityIdentifier", ViewData["primaryEntityId"]) %></label>
  <input type="submit" value="Save" />
  <input type="submit" value="Run" formaction="<%= Url.Action("ExecuteQuery", "QueryBuilder") %>" />
</form>
