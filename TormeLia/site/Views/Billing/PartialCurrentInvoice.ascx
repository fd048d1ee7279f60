<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.Billing.Model.Invoice>" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%= Html.ValidationSummary() %>
<% if (ViewData["NoBillingPlan"] != null) { %><p>No price plan: the tenant is not billed.</p><% } %>
<% if (ViewData["TenantDeactivated"] != null) { %><p>The tenant's licence has ended.</p><% } %>
<% if (ViewData["BillCycleMode"] != null) { %><p>Billing: <%: ViewData["BillCycleMode"] %>, next charge <%: ViewData["chargeDate"] %></p><% } %>
<% if (Model != null) { Html.RenderPartial("InvoiceDetails", Model); %>
<p><a href="<%= Url.Action("PreviewInvoice", "Billing", new { invoiceId = Model.Id, tenantId = Model.TenantId }) %>">Preview</a>
   <a href="<%= Url.Action("DownloadInvoice", "Billing", new { invoiceId = Model.Id, tenantId = Model.TenantId }) %>">Download</a>
   <% if (ViewData["viewChildBills"] != null) { %><a href="<%= Url.Action("ManageInvoice", "Billing", new { invoiceId = Model.Id, tenantId = Model.TenantId }) %>">Edit</a><% } %></p>
<% if (ViewData["viewChildBills"] != null) { %>
<% if (Model.Payments != null) foreach (var payment in Model.Payments) { %>
<form method="post" action="<%= Url.Action("DeleteInvoicePayment", "Billing") %>">
  <input type="hidden" name="invoiceId" value="<%: Model.Id %>" /><input type="hidden" name="tenantId" value="<%: Model.TenantId %>" /><input type="hidden" name="paymentId" value="<%: payment.Id %>" />
  <input type="submit" value="Delete the payment of <%: payment.PaidAmount %>" />
</form>
<% } %>
<form method="post" action="<%= Url.Action("AddInvoicePayment", "Billing") %>">
  <input type="hidden" name="invoiceId" value="<%: Model.Id %>" /><input type="hidden" name="tenantId" value="<%: Model.TenantId %>" />
  <label>Amount <input name="payment.PaidAmount" /></label>
  <label>Mode <select name="payment.PaymentMode"><% foreach (var mode in Enum.GetNames(typeof(NorbeVex.Billing.Model.PaymentMode))) { %><option><%: mode %></option><% } %></select></label>
  <label>Date <input name="payment.PaymentDate" value="<%: DateTime.Today.ToShortDateString() %>" /></label>
  <label>Notes <input name="payment.Notes" /></label>
  <input type="submit" value="Add the payment" />
</form>
<% } } %>
<% var usage = ViewData["UsageAmounts"] as Dictionary<string, double>;
   if (usage != null && usage.Count > 0) { %>
<table><tr><th>Usage</th><th>Amount</th></tr>
  <% foreach (var u in usage) { %><tr><td><%: u.Key %></td><td><%: u.Value %></td></tr><% } %>
</table>
<% } %>
