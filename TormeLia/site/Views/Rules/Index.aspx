<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Rule sets</h1>
  <p><%: TempData["Success"] %></p>
  <p><%: TempData["Error"] %></p>
  <a href="<%= Url.Action("GetAllRuleMetadata") %>">Rule sets by category</a>
  <a href="<%= Url.Action("CopyAllRulesFromParent") %>">Copy all rule sets from the parent tenant</a>
  <form method="get" action="<%= Url.Action("Manage") %>">
    <label>Rule set code <%= Html.TextBox("ruleSetCode", ViewData["SelectRuleSetCode"]) %></label>
    <input type="submit" value="Open" />
  </form>
  <form method="post" action="<%= Url.Action("AddRuleset") %>">
    <label>Code <input name="Code" /></label>
    <label>Name <input name="Name" /></label>
    <label>Description <input name="Description" /></label>
    <label>Category <input name="Category" /></label>
    <label>Screen type <%= Html.DropDownList("ScreenType", new SelectList(Enum.GetNames(typeof(NorbeVex.Rules.Core.ScreenType)))) %></label>
    <label>Global <input type="checkbox" name="isGlobal" /></label>
    <input type="submit" value="Add rule set" />
  </form>
  <form method="post" action="<%= Url.Action("DeleteRuleset") %>">
    <label>Rule set code <input name="rulesetCode" /></label>
    <input type="submit" value="Delete rule set" />
  </form>
</asp:Content>
