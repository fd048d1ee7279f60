<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="NorbeVex.Notification.Model" %>
<%= Html.ValidationSummary() %>
<% var audits = ViewBag.NotifyAudits as NotificationAuditSearchResult; %>
<table>
  <tr><th>Sent on</th><th>By</th><th>Status</th></tr>
  <% if (audits != null && audits.Result != null) foreach (var audit in audits.Result) { %>
  <tr><td><%: audit.CreatedOn %></td><td><%: audit.CreatedBy %></td><td><%: audit.NotificationStatus %></td></tr>
  <% } %>
</table>
