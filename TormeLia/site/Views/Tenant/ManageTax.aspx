<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Taxes</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("ManageTax", "Tenant") %>">
    <% Html.RenderPartial("TaxRates", ViewData["TaxRate"]); %>
    <input type="submit" value="Save" />
  </form>
</asp:Content>
