<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%= Html.ValidationSummary() %>
<% if (ViewBag.Subject != null) { %>
<p>To: <%: (object)ViewBag.ToAddress %></p>
<p>Subject: <%: (object)ViewBag.Subject %></p>
<div><%= (object)ViewBag.BodyContent %></div>
<% } %>
