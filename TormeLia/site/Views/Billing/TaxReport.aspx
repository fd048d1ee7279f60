<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%@ Import Namespace="NorbeVex.Model.TenantManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Tax report <%: ViewData["currMonth"] %>/<%: ViewData["currYear"] %></h1>
  <%= Html.ValidationSummary() %>
  <form method="get" action="<%= Url.Action("TaxReport") %>">
    <label>Month <select name="month"><% for (int m = 1; m <= 12; m++) { %><option <%= ViewData["currMonth"] is int && (int)ViewData["currMonth"] == m ? "selected=\"selected\"" : "" %>><%: m %></option><% } %></select></label>
    <input type="submit" value="Show" />
  </form>
  <% var tenants = ViewData["TenantList"] as Dictionary<string, TenantDetails> ?? new Dictionary<string, TenantDetails>();
     var stats = ViewData["Stats"] as Dictionary<Guid, TaxReport>; %>
  <table>
    <tr><th>Tenant</th><th>Invoice date</th><th>Taxes</th></tr>
    <% if (stats != null) foreach (var report in stats.Values) { %>
    <tr><td><%: tenants.ContainsKey(report.TenantId.ToString()) ? tenants[report.TenantId.ToString()].TenantName : report.TenantId.ToString() %></td>
        <td><%: report.InvoiceDate.ToShortDateString() %></td>
        <td><% if (report.Taxes != null) foreach (var tax in report.Taxes) { %><%: tax.Key %>: <%: tax.Value %> <% } %></td></tr>
    <% } %>
  </table>
  <table>
    <tr><th>Date</th><th>Tenants</th><th>Recurring</th><th>Usage</th><th>Total</th></tr>
    <% var revenues = ViewData["Revenues"] as Dictionary<DateTime, Tuple<int, double, double, double>>;
       if (revenues != null) foreach (var r in revenues) { %>
    <tr><td><%: r.Key.ToShortDateString() %></td><td><%: r.Value.Item1 %></td><td><%: r.Value.Item2 %></td><td><%: r.Value.Item3 %></td><td><%: r.Value.Item4 %></td></tr>
    <% } %>
  </table>
</asp:Content>
