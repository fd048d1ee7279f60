<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Bill day</h1>
  <%= Html.ValidationSummary() %>
  <% var plan = ViewData["PricePlan"] as PricePlan;
     if (plan != null) { %><p>Price plan: <%: plan.Name %> (<%: plan.BillFrequency %>, <%: plan.Price %>)</p><% }
     var settings = ViewData["BillingSettingsList"] as List<BillingSetting> ?? new List<BillingSetting>();
     if (ViewData["BillingSetting"] is BillingSetting) settings.Add((BillingSetting)ViewData["BillingSetting"]);
     if (ViewData["BillingSettingsList"] != null) settings.Add(new BillingSetting());
     foreach (var setting in settings) { %>
  <form method="post" action="<%= Url.Action("ManageBillSettings") %>">
    <% if (setting.Id != Guid.Empty) { %><input type="hidden" name="Id" value="<%: setting.Id %>" /><% } %>
    <label>Frequency <select name="BillFrequency"><% foreach (BillFrequency f in Enum.GetValues(typeof(BillFrequency))) { %><option <%= f == setting.BillFrequency ? "selected=\"selected\"" : "" %>><%: f %></option><% } %></select></label>
    <label>Mode <select name="Mode"><% foreach (BillCycleMode m in Enum.GetValues(typeof(BillCycleMode))) { %><option <%= m == setting.Mode ? "selected=\"selected\"" : "" %>><%: m %></option><% } %></select></label>
    <label>Start day <input name="StartDay" value="<%: setting.StartDay %>" /></label>
    <label>Charge day <input name="ChargeDay" value="<%: setting.ChargeDay %>" /></label>
    <input type="submit" value="Save" />
  </form>
  <% } %>
</asp:Content>
