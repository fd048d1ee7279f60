<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var rule = ViewData["RuleMetadata"] as NorbeVex.Rules.Core.RuleSetMetadata; %>
<%= Html.ValidationSummary() %>
<% if (rule != null) { %>
<form method="post" action="<%= Url.Action("UpdateRuleset", "Rules") %>">
  <input type="hidden" name="Code" value="<%: rule.Code %>" />
  <label>Name <%= Html.TextBox("Name", rule.Name) %></label>
  <label>Description <%= Html.TextBox("Description", rule.Description) %></label>
  <label>Category <%= Html.TextBox("Category", rule.Category) %></label>
  <label>Screen type <%= Html.DropDownList("ScreenType", new SelectList(Enum.GetNames(typeof(NorbeVex.Rules.Core.ScreenType)), rule.ScreenType.ToString())) %></label>
  <p>Tenant: <%: rule.TenantId %> Fixed: <%: rule.IsFixed %></p>
  <input type="submit" value="Save rule set" />
</form>
<% } %>
