<%@ Application Inherits="peltaRia.MvcApplication" Language="C#" %>
