<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Reminders" %>
<rad:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<rad:RadMenu ID="RMenu" runat="server" />
<asp:Label ID="Literal1" runat="server" />
<asp:TextBox ID="EvtUID" runat="server" />
