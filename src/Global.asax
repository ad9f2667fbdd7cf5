<%@ Application Inherits="BrinoTra.MvcApplication" Language="C#" %>
