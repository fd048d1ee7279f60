<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.QueryBuilderLibrary.Model.QueryRelation>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var relation = Model ?? new NorbeVex.QueryBuilderLibrary.Model.QueryRelation();
     var queries = ViewData["RelatedQueries"] as System.Collections.Generic.List<NorbeVex.QueryBuilderLibrary.Model.QueryDetails> ?? new System.Collections.Generic.List<NorbeVex.QueryBuilderLibrary.Model.QueryDetails>();
     var types = ViewData["CanAddChildQuery"] as bool? != false || relation.RelationType == NorbeVex.QueryBuilderLibrary.Model.QueryRelationType.Child ? new[] { "Related", "Child" } : new[] { "Related" }; %>
  <h1>Query relation</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("ManageQueryRelation") %>">
    <input type="hidden" name="parentQueryId" value="<%: Request["parentQueryId"] %>" />
    <input type="hidden" name="QueryRelation.Id" value="<%: relation.Id %>" />
    <label>Name <input name="QueryRelation.Name" value="<%: relation.Name %>" /></label>
    <label>Description <input name="QueryRelation.Description" value="<%: relation.Description %>" /></label>
    <label>Related query <%= Html.DropDownList("QueryRelation.RelatedQueryId", new SelectList(queries, "Identifier", "Name", relation.RelatedQueryId)) %></label>
    <label>Type <%= Html.DropDownList("QueryRelation.RelationType", new SelectList(types, relation.RelationType.ToString())) %></label>
    <% if (relation.VariableMappings != null) foreach (var mapping in relation.VariableMappings) { %>
    <label><%: mapping.Key %> <input name="QueryRelation.VariableMappings.<%: mapping.Key %>" value="<%: mapping.Value %>" /></label>
    <% } %>
    <input type="submit" value="Save" />
  </form>
  <% if (!string.IsNullOrEmpty(relation.RelatedQueryId)) { %>
  <a href="<%= Url.Action("GetVariableMappings", new { queryRelationId = relation.Id, parentQueryId = Request["parentQueryId"], queryId = relation.RelatedQueryId }) %>">Variable mappings</a>
  <% } %>
  <% Html.RenderPartial("PostAsJson"); %>
</asp:Content>
