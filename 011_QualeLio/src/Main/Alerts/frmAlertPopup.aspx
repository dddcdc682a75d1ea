<%@ Page Language="C#" Inherits="QualeLio.Main.Alerts.frmAlertPopup" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSnooze" runat="server" />
<asp:DropDownList ID="ddSnooze" runat="server" />
<evb:GlobalizedCheckbox ID="chkShowSnooze" runat="server" />
<evb:ButtonBarIcon ID="btnClose" runat="server" />
<evb:ButtonBarIcon ID="btnDismiss" runat="server" />
<evb:ButtonBarIcon ID="btnDismissAll" runat="server" />
<asp:UpdatePanel ID="UpdatePanel4" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="tabUser" PageViewID="UsersTab" />
		<rad:Tab ID="tabDomain" PageViewID="DomainsTab" />
		<rad:Tab ID="tabSystem" PageViewID="SystemTab" />
	</Tabs>
</rad:RadTabStrip>
<evb:HyperContextMenu ID="HyperContextMenuUser" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenuDomain" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenuSystem" runat="server" />
<asp:Timer ID="tmrRefresh" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="UsersTab" runat="server"></rad:PageView>
	<rad:PageView ID="DomainsTab" runat="server"></rad:PageView>
	<rad:PageView ID="SystemTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGridUser" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblInfoUser" runat="server" />
<asp:LinkButton ID="lnkItemSelectedUser" runat="server" />
<asp:UpdatePanel ID="Up2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGridDomain" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblInfoDomain" runat="server" />
<asp:LinkButton ID="lnkItemSelectedDomain" runat="server" />
<asp:UpdatePanel ID="Up3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGridSystem" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblInfoSystem" runat="server" />
<asp:LinkButton ID="lnkItemSelectedSystem" runat="server" />
</asp:Content>
