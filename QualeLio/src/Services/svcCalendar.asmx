<%@ WebService Language="C#" Class="QualeLio.Services.svcCalendar" %>
