<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.CurrentActivity" %>
<asp:Literal ID="litReport" runat="server" />
