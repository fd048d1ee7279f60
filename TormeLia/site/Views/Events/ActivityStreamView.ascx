<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<NorbeVex.EventScheduler.EventPublishingEngine.Event>>" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%= Html.ValidationSummary() %>
<% var users = ViewBag.UserList1 as Dictionary<string, string> ?? new Dictionary<string, string>(); %>
<table>
  <tr><th>Time</th><th>Event</th><th>Description</th><th>User</th><th>Status</th></tr>
  <% if (Model != null) foreach (var e in Model) { %>
  <tr><td><%: e.CreatedOn %></td><td><%: e.EventName %></td><td><%: e.TransformedDescription ?? e.EventDescription %></td>
      <td><%: e.UserId != null && users.ContainsKey(e.UserId) ? users[e.UserId] : e.UserId %></td><td><%: e.EventStatus %></td></tr>
  <% } %>
</table>
<% if (Model == null || Model.Count == 0) { %><p><%: HttpContext.GetGlobalResourceObject("EventsResource", "NoDataInfo") %></p><% } %>
<p>Page <%: ViewData["PageNumber"] %>, <%: ViewData["TotalCount"] ?? 0 %> events</p>
