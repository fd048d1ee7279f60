<%@ Application Language="C#" Inherits="NorbeVex.AuthorizationServer.AuthorizationServerApplication" %>
