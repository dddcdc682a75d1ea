<%@ WebService Language="C#" Class="QualeLio.Services.svcProductInfo" %>
