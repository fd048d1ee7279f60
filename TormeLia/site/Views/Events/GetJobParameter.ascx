<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.EventScheduler.Model.WFJobParameter>" %>
<%= Html.ValidationSummary() %>
<form method="post" action="<%= Url.Action((object)ViewBag.id != null ? "UpdateJobParameter" : "AddEventJob", "Events") %>">
  <input type="hidden" name="id" value="<%: (object)ViewBag.id %>" />
  <input type="hidden" name="eventId" value="<%: (object)ViewBag.eventId %>" />
  <input type="hidden" name="jobId" value="<%: (object)ViewBag.jobId %>" />
  <% Html.RenderPartial("JobParameterFields", Model); %>
  <input type="submit" value="Save" />
</form>
