<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var type = (NorbeVex.Rules.Core.ActivityType)ViewData["activityType"]; %>
<form method="post" action="<%= Url.Action("AddRuleActivity", "Rules") %>">
  <input type="hidden" name="RulesetCode" value="<%: ViewData["rulesetCode"] %>" />
  <input type="hidden" name="ActivityType" value="<%: type %>" />
  <% if (type == NorbeVex.Rules.Core.ActivityType.XMLRuleActivity) { %>
  <label>Output XML <textarea name="ServiceOutputXML"></textarea></label>
  <% } else if (type == NorbeVex.Rules.Core.ActivityType.ServiceCallRuleActivity) { %>
  <label>Service endpoint <%= Html.DropDownList("ServiceEndpointId") %></label>
  <% } else { %>
  <label>Assembly type (type, assembly) <input name="AssemblyType" /></label>
  <% } %>
  <input type="submit" value="Add <%: type %>" />
</form>
