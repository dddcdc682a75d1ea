<%@ Control Language="C#" Inherits="QualeLio.UserControls.SearchBar" %>

