<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% Func<string, object> T = key => GetGlobalResourceObject("DatabaseAnalyticsResource", key); %>
  <% var tenants = ViewData["TenantList"] as System.Collections.Generic.Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails>; %>
  <h1><%: T("t_DatabaseAnalytics") %></h1>
  <form method="get" action="<%= Url.Action("Index") %>">
    <label><%: T("lbl_Tenant") %>
      <%= Html.DropDownList("tenantId", new SelectList(tenants ?? new System.Collections.Generic.Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails>(), "Key", "Value.TenantName", Request["tenantId"])) %></label>
    <label><%: T("lbl_FIlter") %>
      <%= Html.DropDownList("filter", new SelectList(Enum.GetNames(typeof(NorbeVex.DbAnalytics.Model.DbAnalyticsFilter)), Request["filter"])) %></label>
    <input type="submit" value="<%: T("h_AnalyticsDetails") %>" />
  </form>
  <% Html.RenderPartial("PartialDatabaseAnalytics"); %>
</asp:Content>
