<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var relation = ViewData["QueryRelationDetails"] as NorbeVex.QueryBuilderLibrary.Model.QueryRelation ?? new NorbeVex.QueryBuilderLibrary.Model.QueryRelation { RelatedQueryId = Request["queryId"] };
     var variables = ViewData["DynamicVariables"] as System.Collections.Generic.Dictionary<string, string>;
     var parent = ViewData["ParentQueryDetails"] as NorbeVex.QueryBuilderLibrary.Model.QueryDetails; %>
  <h1>Variable mappings <%: relation.Name %></h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("ManageQueryRelation") %>">
    <input type="hidden" name="parentQueryId" value="<%: Request["parentQueryId"] %>" />
    <input type="hidden" name="QueryRelation.Id" value="<%: relation.Id %>" />
    <input type="hidden" name="QueryRelation.RelatedQueryId" value="<%: relation.RelatedQueryId %>" />
    <input type="hidden" name="QueryRelation.RelationType" value="<%: relation.RelationType %>" />
    <label>Name <input name="QueryRelation.Name" value="<%: relation.Name %>" /></label>
    <table>
      <tr><th>Variable</th><th>Type</th><th>Field of <%: parent != null ? parent.Name : null %></th></tr>
      <% if (variables != null) foreach (var variable in variables) { %>
      <tr><td><%: variable.Key %></td><td><%: variable.Value %></td>
        <td><input name="QueryRelation.VariableMappings.<%: variable.Key %>" value="<%: relation.VariableMappings != null && relation.VariableMappings.ContainsKey(variable.Key) ? relation.VariableMappings[variable.Key] : null %>" /></td></tr>
      <% } %>
    </table>
    <input type="submit" value="Save" />
  </form>
  <% Html.RenderPartial("PostAsJson"); %>
</asp:Content>
