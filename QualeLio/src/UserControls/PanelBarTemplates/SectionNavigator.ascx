<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.SectionNavigator" %>
<rad:RadTreeView ID="Nav" runat="server" EnableViewState="false" />
