<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.Model.DataManagement.EntityFieldMetaData>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Field</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("ManageField", "DataScopeRoles") %>">
    <%= Html.Hidden("EntityId", ViewData["EntityId"]) %><%= Html.Hidden("FieldId", ViewData["fieldId"]) %>
    <label>Name <%= Html.TextBox("Name", Model.Name) %></label>
    <label>Type <%= Html.DropDownList("TypeID") %></label>
    <label>Pick-up list <%= Html.DropDownList("PickupListId", ViewData["PickupListId"] as SelectList ?? new SelectList(new string[0]), "") %></label>
    <input type="submit" value="Save" />
  </form>
  <a href="<%= Url.Action("FieldList", "DataScopeRoles", new { entityId = ViewData["EntityId"] }) %>">Fields</a>
</asp:Content>
