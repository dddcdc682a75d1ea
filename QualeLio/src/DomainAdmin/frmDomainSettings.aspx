<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="tabSkin" runat="server" Text="@Skin" />
		<rad:Tab ID="tabRedirect" runat="server" Text="@LogoutRedirect" />
		<rad:Tab ID="tabSharing" runat="server" Text="@Sharing" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="PageViewSkin" runat="server">
		<table id="tblSkinning" runat="server">
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Skin" /></td><td><asp:DropDownList ID="lstDomainSkins" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnableUserOverride" runat="server" ResourceIDGlobal="@AllowUsersToChangeSkin" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewRedirect" runat="server">
		<table>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkOverride" runat="server" ResourceIDGlobal="@OverrideServerRedirect" AutoPostBack="true" /></td></tr>
			<tr id="trDefaults" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@ServerDefault" /></td><td><asp:Label ID="lblDefaults" runat="server" /></td></tr>
			<tr id="trSettings" runat="server"><td colspan="2"><table>
				<tr><td><evb:GlobalizedLabel ID="GL1" runat="server" ResourceIDGlobal="@DomainUrl" /></td><td><evb:ValidatedTextBox ID="txtDomainUrl" runat="server" /></td></tr>
				<tr><td></td><td><evb:GlobalizedCheckbox ID="chkRedirect" runat="server" ResourceIDGlobal="@RedirectOnLogout" /></td></tr>
			</table></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewSharing" runat="server">
		<table>
			<tr><td><evb:GlobalizedCheckbox ID="chkAllowAvailability" runat="server" ResourceIDGlobal="@AllowPublicAvailability" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
