<%@ Application Language="C#" Inherits="Brabenia.TimeCard.TerminalServer.WebApiApplication" %>
