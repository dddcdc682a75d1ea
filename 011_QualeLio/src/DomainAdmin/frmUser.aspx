<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmUser" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnShowPassword" runat="server" ResourceIDGlobal="@ShowPassword" ImageFile="Password.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" NavigateURL="frmUsers.aspx" Visible="false" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" runat="server" Text="@User" Selected="true" />
		<rad:Tab ID="Tab3" runat="server" Text="@Webmail" Visible="false" />
		<rad:Tab ID="Tab4" runat="server" Text="@Compose" Visible="false" />
		<rad:Tab ID="Tab2" runat="server" Text="@Forwarding" Visible="false" />
		<rad:Tab ID="Tab5" runat="server" Text="@Throttling" Visible="false" />
		<rad:Tab ID="Tab9" runat="server" Text="@Sync" Enabled="false" />
		<rad:Tab ID="Tab6" runat="server" Text="@PlusAddressing" Visible="false" />
		<rad:Tab ID="Tab7" runat="server" Text="@UserGroups" Visible="false" />
	</Tabs>
</rad:RadTabStrip>
<ascx:UserSettings ID="wucUserSettings" runat="server" />
</asp:Content>
