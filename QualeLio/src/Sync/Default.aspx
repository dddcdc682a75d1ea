<%@ Page Language="C#" Inherits="QualeLio.Sync.Default" %>
