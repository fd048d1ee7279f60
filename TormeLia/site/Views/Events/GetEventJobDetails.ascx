<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.EventScheduler.Model" %>
<%= Html.ValidationSummary() %>
<table>
  <tr><th>Job</th><th>Type</th><th>Description</th><th></th></tr>
  <% var jobs = ViewBag.EventJobs as Dictionary<string, Job>;
     if (jobs != null) foreach (var job in jobs.Values) { %>
  <tr><td><%: job.Name %></td><td><%: job.JobType %></td><td><%: job.Description %></td>
      <td><a href="<%= Url.Action("GetJobParameter", "Events", new { eventId = ViewData["eventId"], jobId = job.JobId }) %>">Parameters</a>
        <form method="post" action="<%= Url.Action("DeleteEventJob", "Events") %>">
          <input type="hidden" name="eventId" value="<%: ViewData["eventId"] %>" /><input type="hidden" name="jobId" value="<%: job.JobId %>" />
          <input type="submit" value="Delete" />
        </form></td></tr>
  <% } %>
</table>
<h2>Add the workflow job</h2>
<form method="post" action="<%= Url.Action("AddEventJob", "Events") %>">
  <input type="hidden" name="eventId" value="<%: ViewData["eventId"] %>" />
  <input type="hidden" name="jobId" value="<%: ViewData["jobId"] %>" />
  <% Html.RenderPartial("JobParameterFields", null); %>
  <input type="submit" value="Add" />
</form>
