<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var parent = ViewData["QueryDetails"] as NorbeVex.QueryBuilderLibrary.Model.QueryDetails; %>
  <h1>Relations of <%: parent != null ? parent.Name : null %></h1>
  <% Html.RenderPartial("QueryRelationGrid"); %>
  <% if (parent != null) { %><a href="<%= Url.Action("ManageQueryRelation", new { parentQueryId = parent.Identifier }) %>">New relation</a><% } %>
  <a href="<%= Url.Action("Index") %>">Queries</a>
</asp:Content>
