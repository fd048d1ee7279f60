<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<System.Web.Mvc.HandleErrorInfo>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Error</h1>
  <p><%: Model != null ? Model.Exception.GetType().Name + ": " + Model.Exception.Message : "" %></p>
</asp:Content>
