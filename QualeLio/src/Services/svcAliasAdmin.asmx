<%@ WebService Language="C#" Class="QualeLio.Services.svcAliasAdmin" %>
