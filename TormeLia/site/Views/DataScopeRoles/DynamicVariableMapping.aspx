<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Data scope values</h1>
  <% var values = ViewData["DynamicDatascopeValues"] as IDictionary<string, NorbeVex.Model.AccessControlManagement.DynamicDatascopeValue> ?? new Dictionary<string, NorbeVex.Model.AccessControlManagement.DynamicDatascopeValue>(); %>
  <table>
    <tr><th>Variable</th><th>Value</th></tr>
    <% foreach (var variable in (ViewData["DynamicVariableList"] as IDictionary<string, NorbeVex.Model.AccessControlManagement.DynamicVariable> ?? new Dictionary<string, NorbeVex.Model.AccessControlManagement.DynamicVariable>()).Values) {
         var value = values.Values.FirstOrDefault(v => v.DynamicVariableId == variable.DynamicVariableId); %>
    <tr><td><%: variable.Name %></td>
      <td><form method="post" action="<%= Url.Action("SaveDataScopeValue", "DataScopeRoles") %>">
        <%= Html.AntiForgeryToken() %><%= Html.Hidden("dynamicDatascopeValueId", value != null ? value.DynamicDatascopeValueId : "") %><%= Html.Hidden("dynamicVariableId", variable.DynamicVariableId) %><%= Html.Hidden("rolePrivilegeId", ViewData["RolePrivilegeId"]) %>
        <%= Html.TextBox("value", value != null ? value.Value : "") %> <input type="submit" value="Save" /></form></td></tr>
    <% } %>
  </table>
</asp:Content>
