<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Tasks" %>
<rad:RadTreeView ID="GW" runat="server" />
