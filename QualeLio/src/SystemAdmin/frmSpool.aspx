<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSpool" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnForce" runat="server" ResourceIDGlobal="@ForceDelivery" ImageFile="Force.png" />
<evb:ButtonBarIcon ID="btnReset" runat="server" ResourceIDGlobal="@ResetAll" ImageFile="Reset.png" />
<evb:ButtonBarIcon ID="btnView" runat="server" ResourceIDGlobal="@View" ImageFile="View.png" OnClick="btnView_Click" />
<evb:ButtonBarIcon ID="btnRecipients" runat="server" ResourceIDGlobal="@Recipients" ImageFile="Recipients.png" OnClick="btnView_Click" />
<rad:RadMenu ID="PriorityMenu" runat="server">
	<Items>
		<rad:RadMenuItem ID="RadMenuItem11" runat="server" Text="@Priority" PostBack="false">
			<Items>
				<rad:RadMenuItem ID="RadMenuItem10" runat="server" Value="10" />
				<rad:RadMenuItem ID="RadMenuItem9" runat="server" Text="9" Value="9" />
				<rad:RadMenuItem ID="RadMenuItem8" runat="server" Text="8" Value="8" />
				<rad:RadMenuItem ID="RadMenuItem7" runat="server" Text="7" Value="7" />
				<rad:RadMenuItem ID="RadMenuItem6" runat="server" Text="6" Value="6" />
				<rad:RadMenuItem ID="RadMenuItem5" runat="server" Value="5" />
				<rad:RadMenuItem ID="RadMenuItem4" runat="server" Text="4" Value="4" />
				<rad:RadMenuItem ID="RadMenuItem3" runat="server" Text="3" Value="3" />
				<rad:RadMenuItem ID="RadMenuItem2" runat="server" Text="2" Value="2" />
				<rad:RadMenuItem ID="RadMenuItem1" runat="server" Value="1" />
			</Items>
		</rad:RadMenuItem>
	</Items>
</rad:RadMenu>
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="btnRefresh" runat="server" ResourceIDGlobal="@Refresh" ImageFile="Refresh.png" OnClick="btnRefresh_Click" />
<table>
	<tr><td><evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@Search" /></td><td><asp:TextBox ID="txtSearch" runat="server" /> <asp:DropDownList ID="ddSearchType" runat="server" /> <asp:DropDownList ID="lstListLength" runat="server" /> <evb:ButtonBarIcon ID="btnSearch" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" /> <evb:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="@Clear" ImageFile="Clear.png" /></td></tr>
</table>
<asp:Literal ID="DeleteLiteral" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
</asp:Content>
