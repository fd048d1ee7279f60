<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<% var result = ViewData["InvoiceSearchResult"] as InvoiceSearchResult;
   var condition = ViewData["SearchCondition"] as InvoiceSearchCondition; %>
<table>
  <tr><th>Invoice</th><th>Date</th><th>Status</th><th>Amount</th><th>Balance</th></tr>
  <% if (result != null && result.Items != null) foreach (var invoice in result.Items.Values) { %>
  <tr><td><a href="<%= Url.Action("PreviewInvoice", "Billing", new { invoiceId = invoice.Id, tenantId = invoice.TenantId }) %>"><%: invoice.InvoiceNo %></a></td>
      <td><%: invoice.InvoiceDate.ToShortDateString() %></td><td><%: invoice.InvoiceStatus %></td><td><%: invoice.NetAmount %></td><td><%: invoice.BalanceAmount %></td></tr>
  <% } %>
</table>
<% if (condition != null) { %>
<form method="get" action="<%= Url.Action("PreviousInvoices", "Billing") %>">
  <% foreach (var id in condition.TenantIds ?? new Guid[0]) { %><input type="hidden" name="TenantIds" value="<%: id %>" /><% } %>
  <label>Page <input name="PageNo" value="<%: condition.PageNo + 1 %>" /></label>
  <input type="hidden" name="PageSize" value="<%: condition.PageSize %>" />
  <input type="submit" value="Show" />
</form>
<% } %>
