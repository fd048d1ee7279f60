<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Tenant approval</h1>
  <% Html.RenderPartial("PartialManageTenantApproval"); %>
</asp:Content>
