<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.Model.LicenseManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Usage</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("ManageUsageData") %>">
    <label>Usage <select name="usageCode">
      <% foreach (var usage in ViewBag.Usages as List<Usage> ?? new List<Usage>()) { %><option value="<%: usage.UsageCode %>" <%= usage.UsageCode == (string)ViewBag.usageCode ? "selected=\"selected\"" : "" %>><%: usage.UsageName %></option><% } %>
    </select></label>
    <label>Amount <input name="amount" value="<%: (object)ViewBag.amount %>" /></label>
    <label>Date <input name="usageDate" value="<%: (object)ViewBag.usageDate %>" /></label>
    <input type="submit" value="Record" />
  </form>
</asp:Content>
