<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Payment account</h1>
  <p><%: TempData["Success"] %> <%: TempData["Error"] %></p>
  <%= Html.ValidationSummary() %>
  <% var account = ViewBag.AccountDetails as PaymentAccount;
     var invoice = ViewData["InvoiceDetails"] as Invoice;
     if (invoice != null) { %><p>First invoice: <a href="<%= Url.Action("PreviewInvoice", new { invoiceId = invoice.Id, tenantId = invoice.TenantId }) %>"><%: invoice.InvoiceNo %></a></p><% }
     if (account != null) { %>
  <table>
    <tr><th>Type</th><td><%: account.AccountType %></td></tr>
    <tr><th>Email</th><td><%: account.Email %></td></tr>
    <tr><th>Active</th><td><%: account.Status %></td></tr>
    <% var card = account as CreditCardAccount; if (card != null && card.CreditCardInfo != null) { %>
    <tr><th>Card</th><td><%: card.CreditCardInfo.CardType %> <%: card.CreditCardInfo.CardNumber %></td></tr>
    <% } %>
  </table>
  <a href="<%= Url.Action("DeletePaymentAccount") %>">Delete the payment account</a>
  <% } else if (ViewBag.TenantInfo != null) { %>
  <% if (ViewBag.PayPalApiAccount != null) { %>
  <form method="post" action="<%= Url.Action("PayPalPreapproval") %>">
    <label>PayPal email <input name="email" /></label>
    <input type="submit" value="Set up PayPal" />
  </form>
  <% } if (ViewBag.AuthorizeNetApiAccount != null) { %>
  <a href="<%= Url.Action("ManageCreditCardAccount") %>">Set up a credit card</a>
  <% } } %>
</asp:Content>
