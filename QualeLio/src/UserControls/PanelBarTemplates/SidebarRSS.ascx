<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.SidebarRSS" %>
<uc:SidebarRss ID="VersionUpdate" runat="server" />
