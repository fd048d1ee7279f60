<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>PayPal approval cancelled</h1>
  <%= Html.ValidationSummary() %>
  <% if (true.Equals(ViewBag.Success)) { %><p>The PayPal set-up was cancelled.</p><% } %>
  <a href="<%= Url.Action("ManagePaymentAccount") %>">Payment account</a>
</asp:Content>
