<%@ Control AutoEventWireup="false" Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.HardDrives" %>
<asp:Literal ID="litReport" runat="server" />
