<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.Billing.Model.Invoice>" %>
<%-- The invoice as the bill pages, its preview and its PDF show it. --%>
<% var tenant = ViewData["TenantDetails"] as NorbeVex.Model.TenantManagement.Tenant; %>
<table>
  <tr><th>Invoice</th><td><%: Model.InvoiceNo %></td><th>Status</th><td><%: Model.InvoiceStatus %></td></tr>
  <tr><th>Tenant</th><td><%: tenant != null && tenant.TenantDetails != null ? tenant.TenantDetails.TenantName : Model.TenantId.ToString() %></td><th>Invoice date</th><td><%: Model.InvoiceDate.ToShortDateString() %></td></tr>
  <tr><th>Period</th><td><%: Model.StartDate.ToShortDateString() %> - <%: Model.EndDate.ToShortDateString() %></td><th>Due date</th><td><%: Model.DueDate.ToShortDateString() %></td></tr>
</table>
<table>
  <tr><th>Item</th><th>Description</th><th>Usage</th><th>Amount</th></tr>
  <% if (Model.LineItems != null) foreach (var item in Model.LineItems) { %>
  <tr><td><%: item.Name %></td><td><%: item.Description %></td><td><%: item.Usage %></td><td><%: item.Amount %></td></tr>
  <% } %>
  <tr><th colspan="3">Subtotal</th><td><%: Model.Subtotal %></td></tr>
  <tr><th colspan="3">Tax</th><td><%: Model.TaxAmount %></td></tr>
  <tr><th colspan="3">Adjustment</th><td><%: Model.AdjustmentAmount %></td></tr>
  <tr><th colspan="3">Total</th><td><%: Model.NetAmount %></td></tr>
  <tr><th colspan="3">Paid</th><td><%: Model.PaidAmount %></td></tr>
  <tr><th colspan="3">Balance</th><td><%: Model.BalanceAmount %></td></tr>
</table>
<% if (Model.Payments != null && Model.Payments.Count > 0) { %>
<table>
  <tr><th>Paid on</th><th>Mode</th><th>Amount</th><th>Notes</th></tr>
  <% foreach (var payment in Model.Payments) { %>
  <tr><td><%: payment.PaymentDate.ToShortDateString() %></td><td><%: payment.PaymentMode %></td><td><%: payment.PaidAmount %></td><td><%: payment.Notes %></td></tr>
  <% } %>
</table>
<% } %>
<p><%: Model.Memo %></p>
