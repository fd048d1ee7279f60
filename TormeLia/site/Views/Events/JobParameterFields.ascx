<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<NorbeVex.EventScheduler.Model.WFJobParameter>" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- The workflow job's parameter fields, as AddEventJob and UpdateJobParameter bind them (wfJobParam). --%>
<% foreach (var list in new[] { "WFName", "ServiceEndpointId" }) { %>
<label><%: list == "WFName" ? "Workflow" : "Service endpoint" %> <select name="wfJobParam.<%: list %>">
  <% foreach (var item in ViewData[list] as IEnumerable<SelectListItem> ?? new List<SelectListItem>()) { %><option value="<%: item.Value %>" <%= item.Selected ? "selected=\"selected\"" : "" %>><%: item.Text %></option><% } %>
</select></label>
<% } %>
<label>Subject id XPath <input name="wfJobParam.MapIdXPath" value="<%: Model != null ? Model.MapIdXPath : null %>" /></label>
<label>XSL <textarea name="wfJobParam.XSLString"><%: Model != null ? Model.XSLString : null %></textarea></label>
