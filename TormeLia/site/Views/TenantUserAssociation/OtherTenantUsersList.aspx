<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Users of other tenants</h1>
  <% Html.RenderPartial("OtherTenantUsers"); %>
  <form method="post" action="<%= Url.Action("RequestUser", "TenantUserAssociation") %>">
    <label>User <input name="userId" /></label>
    <label>Roles <input name="roles" /> <input name="roles" /></label>
    <label>Comments <input name="comments" /></label>
    <input type="hidden" name="status" value="" />
    <input type="submit" value="Request" />
  </form>
</asp:Content>
