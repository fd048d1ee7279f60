<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.EventScheduler.Model.EventMetadata>" %>
<%= Html.ValidationSummary() %>
<% if (Model != null) { %>
<form method="post" action="<%= Url.Action("ManageEvent", "Events") %>">
  <input type="hidden" name="EventId" value="<%: Model.EventId %>" />
  <label>Name <input name="EventName" value="<%: Model.EventName %>" /></label>
  <label>Category <input name="Category" value="<%: Model.Category %>" /></label>
  <label>Description <input name="Description" value="<%: Model.Description %>" /></label>
  <% if (ViewData["TemplateList"] != null) { %><label>Template <%= Html.DropDownList("TemplateList") %></label><% } %>
  <% if (NorbeVex.Library.UserIdentity.IsInRole("GR$Product_Admin")) { %>
  <label>Global <input type="checkbox" name="IsGlobal" value="true" <%= Model.EventId != null && string.IsNullOrEmpty(Model.TenantId) ? "checked=\"checked\"" : "" %> /></label>
  <% } %>
  <input type="submit" value="Save" />
</form>
<% } %>
