<%@ Control AutoEventWireup="false" Language="C#" Inherits="QualeLio.UserControls.SearchBar" %>

