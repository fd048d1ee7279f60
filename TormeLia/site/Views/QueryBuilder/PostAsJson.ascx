<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- ManageQueryRelation reads its post as JSON: the form's fields, with the variable mappings as one object. --%>
<pre id="answer"></pre>
<script>
  document.forms[0].onsubmit = function (e) {
    e.preventDefault();
    var data = { "QueryRelation.VariableMappings": {} }, prefix = "QueryRelation.VariableMappings.";
    for (var i = 0; i < this.elements.length; i++) {
      var field = this.elements[i];
      if (!field.name) continue;
      if (field.name.indexOf(prefix) == 0) data[prefix.slice(0, -1)][field.name.substring(prefix.length)] = field.value; else data[field.name] = field.value;
    }
    var request = new XMLHttpRequest();
    request.open("POST", this.action);
    request.setRequestHeader("Content-Type", "application/json");
    request.onload = function () { document.getElementById("answer").textContent = request.responseText; };
    request.send(JSON.stringify(data));
  };
</script>
