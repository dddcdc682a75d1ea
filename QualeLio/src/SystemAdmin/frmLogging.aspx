<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmLogging" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Options" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" Text="@LogLevels" PageViewID="DetailsTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@LogPath" /></td><td><asp:TextBox ID="logPathBox" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@DeleteLogsAfter" /></td><td><evb:ValidatedTextBox ID="txtLogCleaningInterval" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@Days" /> <evb:GlobalizedCheckbox ID="chkLogCleaningInterval" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="DetailsTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Delivery" /></td><td><asp:DropDownList ID="lstLogLevelDelivery" runat="server" /></td></tr>
			<tr id="trImap" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@IMAP" /></td><td><asp:DropDownList ID="lstLogLevelIMAP" runat="server" /></td></tr>
			<tr id="LDAPRow" runat="server"><td><evb:GlobalizedLabel ID="GlobalizedLabel11" runat="server" ResourceIDGlobal="@LDAP" /></td><td><asp:DropDownList ID="lstLogLevelLDAP" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@MessageID" /></td><td><asp:DropDownList ID="lstLogMessageID" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" ResourceIDGlobal="@Events" /></td><td><asp:DropDownList ID="lstLogLevelEvents" runat="server" /></td></tr>
			<tr id="SyncMLRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@SyncML" /></td><td><asp:DropDownList ID="lstLogLevelSyncML" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@POP" /></td><td><asp:DropDownList ID="lstLogLevelPOP" runat="server" /></td></tr>
			<tr id="trPopRet" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@PopRetrieval" /></td><td><asp:DropDownList ID="lstLogLevelPopRetrieval" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@SMTP" /></td><td><asp:DropDownList ID="lstLogLevelSMTP" runat="server" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
