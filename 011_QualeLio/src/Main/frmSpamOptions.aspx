<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSpamOptions" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server"></rad:PageView>
	<rad:PageView ID="SetupTab" runat="server"></rad:PageView>
	<rad:PageView ID="TrustedTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<asp:UpdatePanel ID="UPMPH" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:RadioButton ID="OverrideOffRadio" runat="server" />
<asp:RadioButton ID="OverrideOnRadio" runat="server" />
<asp:UpdatePanel ID="UPSetupTab" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<span id="OverrideUserArea" runat="server"></span>
<evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" />
<asp:DropDownList ID="UserActionLow" runat="server" />
<asp:Label ID="lblUserActionLow" runat="server" />
<table><tr id="UserTextLowRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel26" runat="server" />
<asp:TextBox ID="UserTextLow" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" />
<asp:DropDownList ID="UserActionMed" runat="server" />
<asp:Label ID="lblUserActionMed" runat="server" />
<table><tr id="UserTextMedRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" />
<asp:TextBox ID="UserTextMed" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" />
<asp:DropDownList ID="UserActionHigh" runat="server" />
<asp:Label ID="lblUserActionHigh" runat="server" />
<table><tr id="UserTextHighRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel24" runat="server" />
<asp:TextBox ID="UserTextHigh" runat="server" />
<span id="OverrideDomainArea" runat="server"></span>
<table id="tblDecludeHeader" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel40" runat="server" />
<asp:Label ID="DecludeLabel" runat="server" />
<table id="tblSAHeader" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel30" runat="server" />
<asp:Label ID="SALabel" runat="server" />
<table id="tblSpamWeights" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel27" runat="server" />
<asp:TextBox ID="WeightLow" runat="server" />
<asp:Label ID="lblWeightLow" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" />
<asp:DropDownList ID="DropDownListLow" runat="server" />
<asp:Label ID="lblDropDownLow" runat="server" />
<table><tr id="SubjectTextLowRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel23" runat="server" />
<asp:TextBox ID="TextBoxLow" runat="server" />
<asp:Label ID="lblTextLow" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel28" runat="server" />
<asp:TextBox ID="WeightMedium" runat="server" />
<asp:Label ID="lblWeightMedium" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" />
<asp:DropDownList ID="DropdownlistMedium" runat="server" />
<asp:Label ID="lblDropDownMedium" runat="server" />
<table><tr id="SubjectTextMediumRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel22" runat="server" />
<asp:TextBox ID="TextBoxMed" runat="server" />
<asp:Label ID="lblTextMed" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel29" runat="server" />
<asp:TextBox ID="WeightHigh" runat="server" />
<asp:Label ID="lblWeightHigh" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" />
<asp:DropDownList ID="DropdownlistHigh" runat="server" />
<asp:Label ID="lblDropDownHigh" runat="server" />
<table><tr id="SubjectTextHighRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" />
<asp:TextBox ID="TextBoxHigh" runat="server" />
<asp:Label ID="lblTextHigh" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<span id="UserWhitelistArea" runat="server"></span>
<evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel7" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel8" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel9" runat="server" />
<asp:TextBox ID="txtTrustedSenders" runat="server" />
<evb:ButtonBarIcon ID="SaveImageButton" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" PageViewID="SetupTab" />
		<rad:Tab ID="Tab3" PageViewID="TrustedTab" />
	</Tabs>
</rad:RadTabStrip>
<evb:ButtonBarIcon ID="btnBack" runat="server" />
</asp:Content>
