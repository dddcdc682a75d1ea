<%@ Application Language="C#" Inherits="QualeLio.Global" %>
