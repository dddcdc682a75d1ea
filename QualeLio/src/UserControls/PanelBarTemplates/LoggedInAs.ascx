<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.LoggedInAs" %>
<uc:LoggedInAs ID="LIA" runat="server" />
