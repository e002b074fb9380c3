<%@ Application Codebehind="Global.asax.cs" Inherits="ELGGAPI.MvcApplication" Language="C#" %>
