<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.Billing.Model.TaxRate>" %>
<%-- The taxes of a tax rate, posted as tenantTaxRate[i] (name, order, percentage) with the rate's description. --%>
<% var rates = Model != null && Model.TenantTaxRates != null ? Model.TenantTaxRates.ToList() : new List<NorbeVex.Billing.Model.TenantTaxRate>();
   rates.Add(new NorbeVex.Billing.Model.TenantTaxRate { TaxOrder = (short)rates.Count }); %>
<fieldset><legend>Taxes</legend>
  <label>Description <%= Html.TextBox("TaxRate.Description", Model != null ? Model.Description : "") %></label>
  <table>
    <tr><th>Name</th><th>Order</th><th>Percentage</th></tr>
    <% for (int i = 0; i < rates.Count; i++) { %>
    <tr><td><%= Html.TextBox("tenantTaxRate[" + i + "].Name", rates[i].Name) %></td>
        <td><%= Html.TextBox("tenantTaxRate[" + i + "].TaxOrder", (object)rates[i].TaxOrder) %></td>
        <td><%= Html.TextBox("tenantTaxRate[" + i + "].Percentage", (object)rates[i].Percentage) %></td></tr>
    <% } %>
  </table>
</fieldset>
