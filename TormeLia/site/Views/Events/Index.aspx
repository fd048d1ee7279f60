<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="NorbeVex.View.CelloViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Events</h1>
  <p><a href="<%= Url.Action("ManageEvent") %>">Add event</a>
     <a href="<%= Url.Action("SearchEventAudit") %>">Event audit</a>
     <a href="<%= Url.Action("TestEvent") %>">Test an event</a></p>
  <p><%: HttpContext.GetGlobalResourceObject("EventsResource", "GetEvent_Alert") %></p>
  <ul id="events"></ul>
  <script>
    // GetAllEventDetails answers the event tree as JSON: categories, then their events.
    var xhr = new XMLHttpRequest();
    xhr.open("GET", "<%= Url.Action("GetAllEventDetails") %>");
    xhr.onload = function () {
      var root = JSON.parse(xhr.responseText), list = document.getElementById("events");
      (root ? root.children : []).forEach(function (category) {
        category.children.forEach(function (e) {
          var item = document.createElement("li"), link = document.createElement("a");
          link.href = "<%= Url.Action("GetEventDetails") %>?eventId=" + encodeURIComponent(e.attr.id);
          link.textContent = category.data.title + ": " + e.data.title;
          item.appendChild(link);
          list.appendChild(item);
        });
      });
    };
    xhr.send();
  </script>
</asp:Content>
