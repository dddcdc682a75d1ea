<%@ WebService Language="C#" Class="QualeLio.Services.svcOutlookAddin" %>
