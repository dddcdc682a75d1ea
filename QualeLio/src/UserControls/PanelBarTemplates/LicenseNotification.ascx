<%@ Control AutoEventWireup="false" Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.LicenseNotification" %>
<asp:Literal ID="litLicense" runat="server" />
