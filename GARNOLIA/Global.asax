<%@ Application Inherits="GARNOLIA.MvcApplication" Language="C#" %>
