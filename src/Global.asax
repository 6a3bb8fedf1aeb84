<%@ Application Inherits="MatchDayLive.MvcApplication" Language="C#" %>
