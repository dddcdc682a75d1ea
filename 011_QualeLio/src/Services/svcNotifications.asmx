<%@ WebService Language="C#" Class="QualeLio.Services.svcNotifications" %>
