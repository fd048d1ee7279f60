<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <% var source = ViewData["tableSource"] as NorbeVex.Reporting.DataSources.Model.TableSource ?? new NorbeVex.Reporting.DataSources.Model.TableSource(); %>
  <h1>Table source</h1>
  <p><%: ViewData["statusMessage"] %></p>
  <%= Html.ValidationSummary() %>
  <form method="post" action="<%= Url.Action("ManageTableSources") %>">
    <%= Html.Hidden("Id", source.Id) %>
    <label>Name <%= Html.TextBox("Name", source.Name) %></label>
    <label>Description <%= Html.TextBox("Description", source.Description) %></label>
    <label>Query <%= Html.DropDownList("DataSourceValues.SourceContentId", (SelectList)ViewData["dataSources"]) %></label>
    <input type="submit" value="Save" />
  </form>
  <a href="<%= Url.Action("Index") %>">Table sources</a>
</asp:Content>
