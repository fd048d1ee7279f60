<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.EventScheduler.Model.EventMetadata>" %>
<%= Html.ValidationSummary() %>
<% if (Model != null) { %>
<table>
  <tr><th>Event</th><td><%: Model.EventName %></td></tr>
  <tr><th>Category</th><td><%: Model.Category %></td></tr>
  <tr><th>Description</th><td><%: Model.Description %></td></tr>
  <tr><th>Template</th><td><%: Model.Template != null ? Model.Template.TemplateName : Model.TemplateId %></td></tr>
  <tr><th>Global</th><td><%: string.IsNullOrEmpty(Model.TenantId) %></td></tr>
</table>
<p><a href="<%= Url.Action("ManageEvent", "Events", new { eventId = Model.EventId }) %>">Edit</a>
   <a href="<%= Url.Action("GetEventJobDetails", "Events", new { eventId = Model.EventId }) %>">Jobs</a></p>
<form method="post" action="<%= Url.Action("DeleteEvent", "Events") %>">
  <input type="hidden" name="eventId" value="<%: Model.EventId %>" />
  <input type="submit" value="Delete" />
</form>
<% } %>
