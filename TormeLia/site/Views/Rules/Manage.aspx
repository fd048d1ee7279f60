<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var code = ViewData["RuleName"] as string; var screenType = ViewData["ScreenType"] as string; %>
  <h1>Rule set <%: code %></h1>
  <p><%: TempData["Success"] %></p>
  <p><%: TempData["Error"] %></p>
  <%= Html.ValidationSummary() %>
  <% Html.RenderPartial("GetRuleDefinition"); %>
  <a href="<%= Url.Action("GetRuleActivity", new { rulesetCode = code }) %>">Activities</a>
  <a href="<%= Url.Action("TestRule", new { ruleSetCode = code }) %>">Test</a>
  <a href="<%= Url.Action("Reset", new { ruleSetCode = code, screenType }) %>">Reset</a>
  <% if ((bool)ViewData["CanCopyFromParent"]) { %>
  <a href="<%= Url.Action("CopyRulesetFromParent", new { ruleSetCode = code, screenType }) %>">Copy from the parent tenant</a>
  <% } %>
  <a href="<%= Url.Action("Index", new { ruleSetCode = code }) %>">Rule sets</a>
</asp:Content>
