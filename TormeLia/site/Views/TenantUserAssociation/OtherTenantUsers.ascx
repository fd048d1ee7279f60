<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<h2>Requested by users</h2>
<% Html.RenderPartial("LinkedTenantUsers", ViewData["RequstByUser"]); %>
<h2>Requested by the administrator</h2>
<% Html.RenderPartial("LinkedTenantUsers", ViewData["RequstByAdmin"]); %>
