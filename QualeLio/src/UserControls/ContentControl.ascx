<%@ Control Language="C#" Inherits="QualeLio.UserControls.ContentControl" %>

