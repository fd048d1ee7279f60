<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<%@ Import Namespace="NorbeVex.Library.Configuration" %>
<%@ Import Namespace="NorbeVex.Model.MasterDataManagement" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% string name = (string)ViewData["MasterDataName"];
     var config = (MasterDataConfiguration)System.Configuration.ConfigurationManager.GetSection("masterDataConfiguration");
     var element = config == null || string.IsNullOrEmpty(name) ? null : config.MasterData.Get(name);
     var entity = ViewData["MasterDataEntity"] as GenericMasterData; %>
  <h1><%: name %></h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("MasterDataDetails") %>">
    <input type="hidden" name="MasterDataName" value="<%: name %>" />
    <input type="hidden" name="ModelPrefix" value="MasterDataEntity" />
    <input type="hidden" name="MasterDataIdentity" value="<%: ViewData["MasterDataIdentity"] %>" />
    <% if (element != null) foreach (MasterDataColumnElement column in element.Columns) {
         string key = "MasterDataEntity." + column.FieldId;
         object value = entity != null && entity.Properties != null && entity.Properties.ContainsKey(column.Name) ? entity.Properties[column.Name] : null; %>
    <label><%: column.DisplayHeader %>
      <% if (ViewData[key] is SelectList) { %><%= Html.DropDownList(key) %>
      <% } else if (column.DisplayAs == DisplayAs.CheckBox) { %><input type="checkbox" name="<%: key %>" <%= "True".Equals(Convert.ToString(value)) ? "checked=\"checked\"" : "" %> />
      <% } else { %><input name="<%: key %>" value="<%: value %>" /><% } %>
    </label>
    <% } %>
    <label>For all tenants <input type="checkbox" name="MasterDataEntity.All" <%= entity != null && string.IsNullOrEmpty(entity.TenantId) && entity.Identifier != null ? "checked=\"checked\"" : "" %> /></label>
    <input type="submit" value="Save" />
  </form>
  <a href="<%= Url.Action("MasterDataList", new { Id = name }) %>">List</a>
</asp:Content>
