<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Tenant scopes</h1>
  <%= Html.ValidationSummary() %>
  <form method="get" action="<%= Url.Action("PartialManageTenantScope", "EntityTenantScope") %>">
    <label>Tenant <%= Html.DropDownList("tenantId", new SelectList(ViewData["TenantList"] as IEnumerable<NorbeVex.Model.TenantManagement.TenantDetails> ?? new NorbeVex.Model.TenantManagement.TenantDetails[0], "TenantCode", "TenantName", ViewData["SelectedTenantId"])) %></label>
    <label>Module <%= Html.DropDownList("moduleId", new[] { new SelectListItem { Value = "-1", Text = "- All -" } }.Concat(new SelectList(ViewData["Modules"] as IEnumerable<NorbeVex.Model.LicenseManagement.Module> ?? new NorbeVex.Model.LicenseManagement.Module[0], "ModuleCode", "ModuleName", ViewData["SelectedModuleId"]))) %></label>
    <input type="submit" value="Show" />
  </form>
</asp:Content>
