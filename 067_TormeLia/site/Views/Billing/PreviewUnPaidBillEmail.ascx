<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<% if (ViewBag.Subject != null) { %>
<p>To: <%: ViewBag.ToAddress %></p>
<p>Subject: <%: ViewBag.Subject %></p>
<div><%= ViewBag.BodyContent %></div>
<% } %>
