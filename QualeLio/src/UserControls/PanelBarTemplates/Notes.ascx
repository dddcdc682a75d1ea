<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Notes" %>
<rad:RadTreeView ID="GW" runat="server" />
