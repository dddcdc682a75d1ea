<%@ WebService Language="C#" Class="QualeLio.Services.svcDomainAdmin" %>
