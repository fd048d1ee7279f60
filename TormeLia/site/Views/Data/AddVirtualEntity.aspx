<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Add virtual entity</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("AddVirtualEntity") %>">
    <label>Entity name <input name="EntityName" value="<%: ViewData["EntityName"] %>" /></label>
    <label>Feature <%= Html.DropDownList("Features", (ViewData["FeatureList"] as IEnumerable<SelectListItem>) ?? new List<SelectListItem>()) %></label>
    <input type="submit" value="Save" />
  </form>
  <a href="<%= Url.Action("EntityList") %>">Entities</a>
</asp:Content>
