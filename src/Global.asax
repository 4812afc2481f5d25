<%@ Application Codebehind="MvcApplication.cs" Inherits="Eltatra.MvcApplication" Language="C#" %>
