<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmUser" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnShowPassword" runat="server" ResourceIDGlobal="@ShowPassword" ImageFile="Password.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" NavigateURL="frmUsers.aspx" Visible="false" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server" Visible="false">
	<Tabs>
		<rad:Tab ID="Tab1" runat="server" Text="@User" />
		<rad:Tab ID="Tab3" runat="server" Text="@Webmail" />
		<rad:Tab ID="Tab4" runat="server" Text="@Compose" />
		<rad:Tab ID="Tab2" runat="server" Text="@Forwarding" />
		<rad:Tab ID="Tab5" runat="server" Text="@Throttling" />
		<rad:Tab ID="Tab9" runat="server" Text="@Sync" />
		<rad:Tab ID="Tab6" runat="server" Text="@PlusAddressing" />
		<rad:Tab ID="Tab7" runat="server" Text="@UserGroups" />
	</Tabs>
</rad:RadTabStrip>
<ascx:UserSettings ID="wucUserSettings" runat="server" />
</asp:Content>
