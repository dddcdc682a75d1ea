<%@ WebService Language="C#" Class="QualeLio.Services.svcDomainAliasAdmin" %>
