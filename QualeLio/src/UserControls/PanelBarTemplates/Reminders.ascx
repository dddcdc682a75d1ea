<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Reminders" %>
<rad:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<asp:Label ID="Literal1" runat="server" />
<rad:RadMenu ID="RMenu" runat="server" OnItemClick="ManageMenu_ItemClick" style="display:none">
	<Items>
		<rad:RadMenuItem Text="@Dismiss" Value="dismiss" />
		<rad:RadMenuItem Text="@DismissAll" Value="dismissall" />
		<rad:RadMenuItem Text="@Snooze" Value="snooze" />
	</Items>
</rad:RadMenu>
<asp:TextBox ID="EvtUID" runat="server" style="display:none" />
