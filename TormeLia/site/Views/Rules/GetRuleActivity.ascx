<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var code = ViewData["rulesetCode"] as string;
   var activities = ViewData["RuleActivityDefs"] as System.Collections.Generic.Dictionary<string, NorbeVex.Rules.Core.RuleActivityDefinition>;
   var endpoints = ViewData["ServiceEndpoints"] as System.Collections.Generic.Dictionary<string, NorbeVex.Integration.CelloServiceEndpoint>; %>
<%= Html.ValidationSummary() %>
<table>
  <tr><th>Activity</th><th>Type</th><th>Assembly type</th><th>Service endpoint</th><th></th></tr>
  <% if (activities != null) foreach (var a in activities.Values) { %>
  <tr>
    <td><%: a.Id %></td><td><%: a.ActivityType %></td><td><%: a.AssemblyType %></td>
    <td><%: endpoints != null && a.ServiceEndpointId != null && endpoints.ContainsKey(a.ServiceEndpointId) ? endpoints[a.ServiceEndpointId].Name : a.ServiceEndpointId %></td>
    <td><form method="post" action="<%= Url.Action("DeleteRuleActivity", "Rules") %>">
      <input type="hidden" name="rulesetCode" value="<%: code %>" /><input type="hidden" name="activityId" value="<%: a.Id %>" />
      <input type="submit" value="Delete" /></form></td>
  </tr>
  <% } %>
</table>
<% if (ViewData["CanAddActivity"] as bool? == true) { %>
<form method="get" action="<%= Url.Action("AddRuleActivity", "Rules") %>">
  <input type="hidden" name="rulesetCode" value="<%: code %>" />
  <%= Html.DropDownList("activityType", new SelectList(Enum.GetNames(typeof(NorbeVex.Rules.Core.ActivityType)))) %>
  <input type="submit" value="Add activity" />
</form>
<% } %>
