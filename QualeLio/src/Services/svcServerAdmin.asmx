<%@ WebService Language="C#" Class="QualeLio.Services.svcServerAdmin" %>
