<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<NorbeVex.Model.ProductAnalytics.ProductAnalyticsTrial>>" %>
<% Html.RenderPartial("HotTrialResult", Model); %>
