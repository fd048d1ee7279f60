<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.Billing.Model.Invoice>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Invoice</h1>
  <%= Html.ValidationSummary() %>
  <% if (Model != null) { Html.RenderPartial("InvoiceDetails", Model); %>
  <a href="<%= Url.Action("DownloadInvoice", new { invoiceId = Model.Id, tenantId = Model.TenantId }) %>">Download</a>
  <% } %>
</asp:Content>
