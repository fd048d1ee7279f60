<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Test rule set <%: ViewBag.ruleSetCode %></h1>
  <%= Html.ValidationSummary() %>
  <p>Rule variables:</p>
  <pre><%: ViewBag.ruleVariableXml %></pre>
  <form method="post" action="<%= Url.Action("TestRule") %>">
    <input type="hidden" name="ruleSetCode" value="<%: ViewBag.ruleSetCode %>" />
    <label>Input XML <textarea name="inputXml"><%: ViewBag.inputXml %></textarea></label>
    <input type="submit" value="Run" />
  </form>
  <p>Output:</p>
  <pre><%: ViewBag.outputXml %></pre>
</asp:Content>
