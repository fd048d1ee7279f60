<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorbeVex.EventScheduler.EventPublishingEngine" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Event audit</h1>
  <form method="post" action="<%= Url.Action("SearchEventAudit") %>">
    <% if (ViewData["EventId"] != null) { %><label>Event <%= Html.DropDownList("EventId") %></label><% } %>
    <label>From <input name="FromLogTime" /></label>
    <label>To <input name="ToLogTime" /></label>
    <label>Page <input name="page" value="1" /></label>
    <input type="hidden" name="pageSize" value="<%: ViewData["PageSize"] ?? 10 %>" />
    <input type="hidden" name="sortString" value="<%: ViewData["SortString"] %>" />
    <input type="hidden" name="sortDirection" value="<%: ViewData["SortDirection"] %>" />
    <input type="submit" value="Search" />
  </form>
  <% Html.RenderPartial("ActivityStreamView", ViewData["EventAuditDetails"] as List<Event>); %>
</asp:Content>
