<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Billing</h1>
  <ul>
    <li><a href="<%= Url.Action("MyBills") %>">My bills</a></li>
    <li><a href="<%= Url.Action("ManageChildBills") %>">Child tenants' bills</a></li>
    <li><a href="<%= Url.Action("SearchInvoices") %>">Search invoices</a></li>
    <li><a href="<%= Url.Action("PaymentAudits") %>">Payment audits</a></li>
    <li><a href="<%= Url.Action("ManageChildPaymentAudits") %>">Child tenants' payment audits</a></li>
    <li><a href="<%= Url.Action("ManagePaymentAccount") %>">Payment account</a></li>
    <li><a href="<%= Url.Action("ManagePaymentApiAccount") %>">Payment gateway accounts</a></li>
    <li><a href="<%= Url.Action("CustomizeBillDay") %>">Bill day</a></li>
    <li><a href="<%= Url.Action("ManageUsageData") %>">Usage</a></li>
    <li><a href="<%= Url.Action("Dashboard") %>">Revenues</a></li>
    <li><a href="<%= Url.Action("TaxReport") %>">Tax report</a></li>
  </ul>
</asp:Content>
