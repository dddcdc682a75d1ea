<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Notifications" %>
<asp:Literal ID="litReport" runat="server" />
