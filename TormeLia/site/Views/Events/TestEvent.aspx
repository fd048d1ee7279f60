<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Test an event</h1>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("TestEvent") %>">
    <label>Event name <input name="eventName" value="<%: (object)ViewBag.eventName %>" /></label>
    <label>Subject XML <textarea name="subjectXmlValue"><%: (object)ViewBag.subjectXmlValue %></textarea></label>
    <input type="submit" value="Raise the event" />
  </form>
</asp:Content>
