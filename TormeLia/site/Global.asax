<%@ Application Language="C#" Inherits="TormeLia.MvcApplication" %>
