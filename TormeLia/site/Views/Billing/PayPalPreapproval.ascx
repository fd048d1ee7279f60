<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="NorbeVex.Billing.Model" %>
<%= Html.ValidationSummary() %>
<% var response = ViewBag.PreapprovalResponse as PreapprovalResponse;
   if (response != null) { %>
<p><a href="<%: response.ReturnUrl %>">Approve the payments at PayPal</a></p>
<% } %>
