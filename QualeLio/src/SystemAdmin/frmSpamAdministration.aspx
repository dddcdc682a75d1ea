<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSpamAdministration" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@SpamChecks" />
		<rad:Tab ID="Tab2" Text="@Filtering" />
		<rad:Tab ID="Tab3" Text="@SMTPBlocking" />
		<rad:Tab ID="Tab4" Text="@Options" />
		<rad:Tab ID="Tab5" Text="@Gateways" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="SpamChecksTab" runat="server">
		<evb:ButtonBarIcon ID="AddRBLListButton" runat="server" ResourceIDGlobal="@AddRBLList" ImageFile="Add.png" OnClick="AddRBLListButton_Click" />
		<evb:ButtonBarEditIcon ID="btnEdit" runat="server" NavigateTarget="doubleclick" />
		<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGrid1" runat="server" />
		<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
	</rad:PageView>
	<rad:PageView ID="FilteringTab" runat="server">
		<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<table id="Table1" runat="server">
			<tr id="Tr1" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@FilteringWeights" /></td></tr>
			<tr id="Tr2" runat="server"><td colspan="2"><asp:Literal ID="FilteringWeightSummary" runat="server" /></td></tr>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@LowSpamProbability" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Weight" /></td><td><asp:TextBox ID="WeightLow" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="DropDownListLow" runat="server" AutoPostBack="true" /></td></tr>
			<tr id="SubjectTextLowRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="TextBoxLow" runat="server" /></td></tr>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@MediumSpamProbability" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@Weight" /></td><td><asp:TextBox ID="WeightMedium" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="DropdownlistMedium" runat="server" AutoPostBack="true" /></td></tr>
			<tr id="SubjectTextMediumRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="TextBoxMed" runat="server" /></td></tr>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@HighSpamProbability" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Weight" /></td><td><asp:TextBox ID="WeightHigh" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="DropdownlistHigh" runat="server" AutoPostBack="true" /></td></tr>
			<tr id="SubjectTextHighRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="TextBoxHigh" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="BlockingTab" runat="server">
		<table>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@IncomingSMTPBlockingWeights" /></td></tr>
			<tr><td colspan="2"><asp:Literal ID="BlockingWeightSummary" runat="server" /></td></tr>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" ResourceIDGlobal="@IncomingSMTPBlocking" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" ResourceIDGlobal="@WeightThreshold" /></td><td><asp:TextBox ID="WeightThresholdBox" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnableSMTPSpamBlocking" runat="server" ResourceIDGlobal="@EnableSMTPBlocking" /></td></tr>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" ResourceIDGlobal="@OutgoingSMTPBlockingWeights" /></td></tr>
			<tr><td colspan="2"><asp:Literal ID="BlockingOutWeightSummary" runat="server" /></td></tr>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" ResourceIDGlobal="@OutgoingSMTPBlocking" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" ResourceIDGlobal="@WeightThreshold" /></td><td><asp:TextBox ID="OutgoingWeightThresholdBox" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnableOutgoingSMTPSpamBlocking" runat="server" ResourceIDGlobal="@EnableOutgoingSMTPBlocking" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" ResourceIDGlobal="@AutoResponderRestrictions" /></td><td><asp:DropDownList ID="lstAutoResponseRestrictionOptions" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel26" runat="server" ResourceIDGlobal="@ContentFilterBouncing" /></td><td><asp:DropDownList ID="lstContentFilterBouncingRestrictionOptions" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkAllowDomainOverride" runat="server" ResourceIDGlobal="@AllowDomainOverride" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkBounceBlocks" runat="server" ResourceIDGlobal="@BounceOutgoingBlocks" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkUseProcFolder" runat="server" ResourceIDGlobal="@UseProcFolder" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSkipIntraDomainSpamCheck" runat="server" ResourceIDGlobal="@SkipIntraDomainSpamCheck" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSkipSpamChecksOnWhitelistedSmtpIPs" runat="server" ResourceIDGlobal="@SkipSpamChecksOnWhitelistedSmtpIPs" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnableAutomaticCatchallResponses" runat="server" ResourceIDGlobal="@EnableAutomaticCatchallResponses" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="GatewaysTab" runat="server">
		<evb:ButtonBarIcon ID="btnAddGateway" runat="server" ResourceIDGlobal="@AddGateway" ImageFile="Add.png" NavigateURL="frmAddGatewayIP.aspx" />
		<evb:ButtonBarEditIcon ID="btnEditGateway" runat="server" NavigateTarget="doubleclick" />
		<evb:ButtonBarDeleteIcon ID="btnDeleteGateway" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGrid2" runat="server" />
		<evb:HyperContextMenu ID="HyperContextMenu2" runat="server" />
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
