<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.Model.DataManagement.EntityFieldMetaData>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Field of <%: ViewData["EntityName"] %></h1>
  <%= Html.ValidationSummary() %>
  <% if (Model != null && ViewData["TypeID"] != null) { %>
  <form method="post" action="<%= Url.Action("ManageField") %>">
    <input type="hidden" name="EntityId" value="<%: ViewData["EntityId"] %>" />
    <input type="hidden" name="FieldId" value="<%: ViewData["fieldId"] %>" />
    <input type="hidden" name="EntityFieldIdentifier" value="<%: Model.EntityFieldIdentifier %>" />
    <label>Name <input name="Name" value="<%: Model.Name %>" /></label>
    <label>Type <%= Html.DropDownList("TypeID") %></label>
    <label>Length <input name="Length" value="<%: Model.Length %>" /></label>
    <label>Validation expression <input name="ValidationRegEx" value="<%: Model.ValidationRegEx %>" /></label>
    <label>Unique <input type="checkbox" name="IsUnique" value="true" <%= Model.IsUnique ? "checked=\"checked\"" : "" %> /><input type="hidden" name="IsUnique" value="false" /></label>
    <label>Pick-up list <%= Html.DropDownList("PickupListId") %></label>
    <% if (ViewData["ReferenceEntityId"] != null) { %><label>Reference entity <%= Html.DropDownList("ReferenceEntityId") %></label><% } %>
    <input type="submit" value="Save" />
  </form>
  <% } %>
  <a href="<%= Url.Action("FieldList", new { entityId = ViewData["EntityId"] }) %>">Fields</a>
</asp:Content>
