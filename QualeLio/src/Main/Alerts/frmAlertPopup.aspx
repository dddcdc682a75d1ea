<%@ Page Language="C#" Inherits="QualeLio.Main.Alerts.frmAlertPopup" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnDismiss" runat="server" ResourceIDGlobal="@Dismiss" ImageFile="Dismiss.png" />
	<evb:ButtonBarIcon ID="btnDismissAll" runat="server" ResourceIDGlobal="@DismissAll" ImageFile="DismissAll.png" />
	<evb:ButtonBarIcon ID="btnSnooze" runat="server" ResourceIDGlobal="@Snooze" ImageFile="Snooze.png" />
	<asp:DropDownList ID="ddSnooze" runat="server" />
	<evb:GlobalizedCheckbox ID="chkShowSnooze" runat="server" ResourceIDGlobal="@ShowSnoozed" AutoPostBack="true" />
	<evb:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="@Close" ImageFile="Close.png" ClientSideScriptOnClick="window.close();" />
</div>
<asp:UpdatePanel ID="UpdatePanel4" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Timer ID="tmrRefresh" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="tabUser" PageViewID="UsersTab" Text="@User" Visible="false" />
		<rad:Tab ID="tabDomain" PageViewID="DomainsTab" Text="@Domain" Visible="false" />
		<rad:Tab ID="tabSystem" PageViewID="SystemTab" Text="@System" Visible="false" />
	</Tabs>
</rad:RadTabStrip>
<evb:HyperContextMenu ID="HyperContextMenuUser" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenuDomain" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenuSystem" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="UsersTab" runat="server" Visible="false">
		<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGridUser" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<div><asp:LinkButton ID="lnkItemSelectedUser" runat="server"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ShowCheckedReminder" /></asp:LinkButton></div>
		<div><asp:Label ID="lblInfoUser" runat="server" /></div>
	</rad:PageView>
	<rad:PageView ID="DomainsTab" runat="server" Visible="false">
		<asp:UpdatePanel ID="Up2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGridDomain" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<div><asp:LinkButton ID="lnkItemSelectedDomain" runat="server"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ShowCheckedReminder" /></asp:LinkButton></div>
		<div><asp:Label ID="lblInfoDomain" runat="server" /></div>
	</rad:PageView>
	<rad:PageView ID="SystemTab" runat="server" Visible="false">
		<asp:UpdatePanel ID="Up3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGridSystem" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<div><asp:LinkButton ID="lnkItemSelectedSystem" runat="server"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ShowCheckedReminder" /></asp:LinkButton></div>
		<div><asp:Label ID="lblInfoSystem" runat="server" /></div>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
