<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Payment gateway accounts</h1>
  <p><%: (object)ViewBag.Success %></p>
  <%= Html.ValidationSummary() %>
  <% foreach (var prefix in new[] { "PayPal", "CreditCard" }) {
       var account = (prefix == "PayPal" ? ViewBag.payPalAccount : ViewBag.creditCardAccount) as PaymentApiAccount ?? new PaymentApiAccount(); %>
  <form method="post" action="<%= Url.Action("ManagePaymentApiAccount") %>">
    <h2><%: prefix == "PayPal" ? "PayPal" : "Authorize.Net" %></h2>
    <input type="hidden" name="prefix" value="<%: prefix %>" />
    <input type="hidden" name="<%: prefix %>.Id" value="<%: account.Id %>" />
    <input type="hidden" name="<%: prefix %>.AccountType" value="<%: prefix %>" />
    <label>Email <input name="<%: prefix %>.Email" value="<%: account.Email %>" /></label>
    <label>User name <input name="<%: prefix %>.UserName" value="<%: account.UserName %>" /></label>
    <label>Password <input type="password" name="<%: prefix %>.Password" /></label>
    <% if (prefix == "PayPal") { %>
    <label>Signature <input name="PayPal.Signature" value="<%: account.Signature %>" /></label>
    <label>Application id <input name="PayPal.AppId" value="<%: account.AppId %>" /></label>
    <% } %>
    <label>Live <input type="checkbox" name="<%: prefix %>.Mode" value="true" <%= account.Mode ? "checked=\"checked\"" : "" %> /><input type="hidden" name="<%: prefix %>.Mode" value="false" /></label>
    <input type="submit" value="Save" />
  </form>
  <% } %>
</asp:Content>
