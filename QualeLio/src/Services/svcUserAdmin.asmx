<%@ WebService Language="C#" Class="QualeLio.Services.svcUserAdmin" %>
