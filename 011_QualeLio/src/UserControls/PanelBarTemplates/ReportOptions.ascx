<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.ReportOptions" %>

