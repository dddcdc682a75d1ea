<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSpamOptions" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" Visible="false" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Options" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" Text="@SpamActions" PageViewID="SetupTab" />
		<rad:Tab ID="Tab3" Text="@TrustedSenders" PageViewID="TrustedTab" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="UPMPH" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="UPSetupTab" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><asp:RadioButton ID="OverrideOffRadio" runat="server" GroupName="Override" AutoPostBack="true" /></td></tr>
			<tr><td><asp:RadioButton ID="OverrideOnRadio" runat="server" GroupName="Override" AutoPostBack="true" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="SetupTab" runat="server">
		<div id="OverrideUserArea" runat="server">
			<table>
				<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" ResourceIDGlobal="@LowSpamProbability" /></th></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="UserActionLow" runat="server" AutoPostBack="true" /><asp:Label ID="lblUserActionLow" runat="server" /></td></tr>
				<tr id="UserTextLowRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel26" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="UserTextLow" runat="server" /></td></tr>
				<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" ResourceIDGlobal="@MediumSpamProbability" /></th></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="UserActionMed" runat="server" AutoPostBack="true" /><asp:Label ID="lblUserActionMed" runat="server" /></td></tr>
				<tr id="UserTextMedRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="UserTextMed" runat="server" /></td></tr>
				<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" ResourceIDGlobal="@HighSpamProbability" /></th></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="UserActionHigh" runat="server" AutoPostBack="true" /><asp:Label ID="lblUserActionHigh" runat="server" /></td></tr>
				<tr id="UserTextHighRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel24" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="UserTextHigh" runat="server" /></td></tr>
			</table>
		</div>
		<div id="OverrideDomainArea" runat="server">
			<table id="tblDecludeHeader" runat="server">
				<tr><th><evb:GlobalizedLabel ID="Globalizedlabel40" runat="server" ResourceIDGlobal="@Declude" /></th></tr>
				<tr><td><asp:Label ID="DecludeLabel" runat="server" /></td></tr>
			</table>
			<table id="tblSAHeader" runat="server">
				<tr><th><evb:GlobalizedLabel ID="Globalizedlabel30" runat="server" ResourceIDGlobal="@SpamAssassin" /></th></tr>
				<tr><td><asp:Label ID="SALabel" runat="server" /></td></tr>
			</table>
			<table id="tblSpamWeights" runat="server">
				<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@SpamCheckWeights" /></th></tr>
			</table>
			<table>
				<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@LowSpamProbability" /></th></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel27" runat="server" ResourceIDGlobal="@Weight" /></td><td><asp:TextBox ID="WeightLow" runat="server" /><asp:Label ID="lblWeightLow" runat="server" /></td></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="DropDownListLow" runat="server" AutoPostBack="true" /><asp:Label ID="lblDropDownLow" runat="server" /></td></tr>
				<tr id="SubjectTextLowRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel23" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="TextBoxLow" runat="server" /><asp:Label ID="lblTextLow" runat="server" /></td></tr>
				<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@MediumSpamProbability" /></th></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel28" runat="server" ResourceIDGlobal="@Weight" /></td><td><asp:TextBox ID="WeightMedium" runat="server" /><asp:Label ID="lblWeightMedium" runat="server" /></td></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="DropdownlistMedium" runat="server" AutoPostBack="true" /><asp:Label ID="lblDropDownMedium" runat="server" /></td></tr>
				<tr id="SubjectTextMediumRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel22" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="TextBoxMed" runat="server" /><asp:Label ID="lblTextMed" runat="server" /></td></tr>
				<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@HighSpamProbability" /></th></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel29" runat="server" ResourceIDGlobal="@Weight" /></td><td><asp:TextBox ID="WeightHigh" runat="server" /><asp:Label ID="lblWeightHigh" runat="server" /></td></tr>
				<tr><td><evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="DropdownlistHigh" runat="server" AutoPostBack="true" /><asp:Label ID="lblDropDownHigh" runat="server" /></td></tr>
				<tr id="SubjectTextHighRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><asp:TextBox ID="TextBoxHigh" runat="server" /><asp:Label ID="lblTextHigh" runat="server" /></td></tr>
			</table>
		</div>
	</rad:PageView>
	<rad:PageView ID="TrustedTab" runat="server">
		<div id="UserWhitelistArea" runat="server">
			<p><evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" ResourceIDGlobal="@TrustedSendersExplanation" /></p>
			<table>
				<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel7" runat="server" ResourceIDGlobal="@TrustedSenders" /></td><td><asp:TextBox ID="txtTrustedSenders" runat="server" TextMode="MultiLine" Rows="8" /></td></tr>
				<tr><td></td><td><evb:GlobalizedLabel ID="GlobalizedLabel8" runat="server" ResourceIDGlobal="@OneAddressOrDomainPerLine" /></td></tr>
				<tr><td></td><td><evb:GlobalizedLabel ID="GlobalizedLabel9" runat="server" ResourceIDGlobal="@TrustedSendersExample" /></td></tr>
			</table>
		</div>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
