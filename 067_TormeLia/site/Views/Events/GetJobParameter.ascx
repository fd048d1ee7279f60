<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.EventScheduler.Model.WFJobParameter>" %>
<%= Html.ValidationSummary() %>
<form method="post" action="<%= Url.Action(ViewBag.id != null ? "UpdateJobParameter" : "AddEventJob", "Events") %>">
  <input type="hidden" name="id" value="<%: ViewBag.id %>" />
  <input type="hidden" name="eventId" value="<%: ViewBag.eventId %>" />
  <input type="hidden" name="jobId" value="<%: ViewBag.jobId %>" />
  <% Html.RenderPartial("JobParameterFields", Model); %>
  <input type="submit" value="Save" />
</form>
