<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.Billing.Model.Invoice>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Edit invoice</h1>
  <%= Html.ValidationSummary() %>
  <% if (Model != null) { Html.RenderPartial("InvoiceDetails", Model); %>
  <form method="post" action="<%= Url.Action("ManageInvoice") %>">
    <input type="hidden" name="invoiceId" value="<%: Model.Id %>" />
    <input type="hidden" name="tenantId" value="<%: Model.TenantId %>" />
    <label>Notes <textarea name="Memo"><%: Model.Memo %></textarea></label>
    <input type="submit" value="Save the notes" />
  </form>
  <% if (Model.InvoiceStatus == NorbeVex.Billing.Model.InvoiceStatus.Current) { %>
  <form method="post" action="<%= Url.Action("ManageInvoice") %>">
    <input type="hidden" name="invoiceId" value="<%: Model.Id %>" />
    <input type="hidden" name="tenantId" value="<%: Model.TenantId %>" />
    <input type="hidden" name="Memo" value="<%: Model.Memo %>" />
    <label>Item <input name="lineItems[0].Name" /></label>
    <label>Description <input name="lineItems[0].Description" /></label>
    <label>Amount <input name="lineItems[0].Amount" /></label>
    <input type="submit" value="Add the line item" />
  </form>
  <% } } %>
</asp:Content>
