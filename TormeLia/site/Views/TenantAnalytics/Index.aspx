<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Tenant analytics</h1>
  <h2>Hot trials</h2>
  <% Html.RenderAction("HotTrialSearch"); %>
  <h2>Trials needing attention</h2>
  <% Html.RenderAction("TrialsNeedingAttentionSearch"); %>
  <h2>Customers needing attention</h2>
  <% Html.RenderAction("CustomerNeedingAttentionSearch"); %>
</asp:Content>
