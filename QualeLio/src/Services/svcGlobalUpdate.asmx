<%@ WebService Language="C#" Class="QualeLio.Services.svcGlobalUpdate" %>
