<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Privileges of <%: ViewData["RoleName"] %></h1>
  <%= Html.ValidationSummary() %>
  <form method="get" action="<%= Url.Action("GetAssignablePrivilegesForModule", "Roles") %>">
    <%= Html.Hidden("roleId", ViewData["RoleId"]) %>
    <label>Module <%= Html.DropDownList("moduleId", ViewData["Modules"] as IEnumerable<SelectListItem> ?? new SelectListItem[0]) %></label>
    <label>Feature <select name="featureId" id="featureId"></select></label>
    <input type="submit" value="Assignable privileges" />
    <input type="submit" value="Assigned privileges" formaction="<%= Url.Action("GetAssignedPrivilegesForModule", "Roles") %>" />
  </form>
  <script>
    // The module's features come from GetFeaturesByModule (name and code pairs, or an error).
    document.getElementById("moduleId").onchange = function () {
      var body = new URLSearchParams({ roleId: "<%: ViewData["RoleId"] %>", moduleId: this.value });
      fetch("<%= Url.Action("GetFeaturesByModule", "Roles") %>", { method: "POST", body: body, credentials: "same-origin" })
        .then(function (r) { return r.json(); })
        .then(function (features) {
          var select = document.getElementById("featureId");
          select.innerHTML = "";
          (features.Error ? [] : features).forEach(function (f) { select.add(new Option(f.Key, f.Value)); });
        });
    };
  </script>
</asp:Content>
