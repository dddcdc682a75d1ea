<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Contacts" %>
<rad:RadTreeView ID="GW" runat="server" />
