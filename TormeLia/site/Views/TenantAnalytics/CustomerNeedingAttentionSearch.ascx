<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Html.RenderPartial("HotTrialSearch", new ViewDataDictionary(ViewData) { { "SearchPrefix", "Customer" }, { "SearchAction", "CustomerNeedAttention" } }); %>
