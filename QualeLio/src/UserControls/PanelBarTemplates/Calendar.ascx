<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Calendar" %>
<rad:RadTreeView ID="GW" runat="server" />
