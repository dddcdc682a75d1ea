<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Events" %>
<evb:MiniButtonBar ID="MBB" runat="server" />
<rad:RadTreeView ID="EventsTV" runat="server" />
