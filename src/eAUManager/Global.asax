<%@ Application Codebehind="Global.asax.cs" Inherits="eAU_Manager.MvcApplication" Language="C#" %>
