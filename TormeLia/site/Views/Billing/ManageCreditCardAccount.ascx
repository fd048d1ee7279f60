<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<% if (ViewData["token"] != null) { %>
<form method="post" action="<%: ViewData["form_action"] %>">
  <input type="hidden" name="Token" value="<%: ViewData["token"] %>" />
  <input type="submit" value="Enter the card at Authorize.Net" />
</form>
<% } %>
