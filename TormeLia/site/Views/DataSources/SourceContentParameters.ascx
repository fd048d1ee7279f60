<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var parameters = (System.Collections.Generic.List<NorbeVex.Reporting.DataSources.Model.ViewModel.Parameters>)ViewData["parameters"]; %>
<table>
  <tr><th>Parameter</th><th>Value</th></tr>
  <% for (int i = 0; i < parameters.Count; i++) { %>
  <tr><td><%: parameters[i].ParamName %><input type="hidden" name="parameters[<%= i %>].ParamName" value="<%: parameters[i].ParamName %>" /></td>
    <td><input name="parameters[<%= i %>].ParamValue" value="<%: parameters[i].ParamValue %>" /></td></tr>
  <% } %>
</table>
