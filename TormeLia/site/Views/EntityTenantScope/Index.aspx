<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Tenant scopes</h1>
  <a href="<%= Url.Action("ManageTenantScope", "EntityTenantScope") %>">Manage the tenant scopes of the child tenants</a>
</asp:Content>
