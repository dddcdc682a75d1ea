<%@ WebService Language="C#" Class="QualeLio.Services.svcMailListAdmin" %>
