<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.Dictionary<System.Guid, NorbeVex.Billing.Model.Invoice>>" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%@ Import Namespace="NorbeVex.Notification.Model" %>
<%= Html.ValidationSummary() %>
<% var notifications = ViewBag.NotificationList as List<NotificationDetails> ?? new List<NotificationDetails>(); %>
<table>
  <tr><th>Invoice</th><th>Tenant</th><th>Date</th><th>Due</th><th>Status</th><th>Amount</th><th>Balance</th><th></th></tr>
  <% if (Model != null) foreach (var invoice in Model.Values) { %>
  <tr><td><a href="<%= Url.Action("PreviewInvoice", "Billing", new { invoiceId = invoice.Id, tenantId = invoice.TenantId }) %>"><%: invoice.InvoiceNo %></a></td>
      <td><%: invoice.TenantId %></td><td><%: invoice.InvoiceDate.ToShortDateString() %></td><td><%: invoice.DueDate.ToShortDateString() %></td>
      <td><%: invoice.InvoiceStatus %></td><td><%: invoice.NetAmount %></td><td><%: invoice.BalanceAmount %></td>
      <td><% if (invoice.InvoiceStatus != InvoiceStatus.Paid) { %>
        <form method="post" action="<%= Url.Action("PreviewUnPaidBillEmail", "Billing") %>">
          <input type="hidden" name="invoiceIds" value="<%: invoice.Id %>" /><input type="hidden" name="tenantIds" value="<%: invoice.TenantId %>" />
          <select name="notificationId"><% foreach (var n in notifications) { %><option value="<%: n.NotificationId %>"><%: n.NotificationName %></option><% } %></select>
          <input type="submit" value="Preview the reminder" />
          <input type="submit" value="Send the reminder" formaction="<%= Url.Action("SendUnPaidBillEmail", "Billing") %>" />
        </form>
        <% if (notifications.Count > 0) { %><a href="<%= Url.Action("GetEmailAudits", "Billing", new { notificationId = notifications[0].NotificationId, invoiceId = invoice.Id, tenantId = invoice.TenantId }) %>">Reminders sent</a><% } %>
      <% } %></td></tr>
  <% } %>
</table>
