<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSpamAdministration" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="AddRBLListButton" runat="server" OnClick="AddRBLListButton_Click" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="btnAddGateway" runat="server" />
<evb:ButtonBarEditIcon ID="btnEditGateway" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDeleteGateway" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="Tab1" runat="server" />
<rad:Tab ID="Tab2" runat="server" />
<rad:Tab ID="Tab3" runat="server" />
<rad:Tab ID="Tab4" runat="server" />
<rad:Tab ID="Tab5" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="SpamChecksTab" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<rad:PageView ID="FilteringTab" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<table id="Table1" runat="server"><tr><td></td></tr></table>
<table><tr id="Tr1" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<table><tr id="Tr2" runat="server"><td></td></tr></table>
<asp:Literal ID="FilteringWeightSummary" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:TextBox ID="WeightLow" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" />
<asp:DropDownList ID="DropDownListLow" runat="server" />
<table><tr id="SubjectTextLowRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" />
<asp:TextBox ID="TextBoxLow" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<asp:TextBox ID="WeightMedium" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
<asp:DropDownList ID="DropdownlistMedium" runat="server" />
<table><tr id="SubjectTextMediumRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" />
<asp:TextBox ID="TextBoxMed" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:TextBox ID="WeightHigh" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<asp:DropDownList ID="DropdownlistHigh" runat="server" />
<table><tr id="SubjectTextHighRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" />
<asp:TextBox ID="TextBoxHigh" runat="server" />
<rad:PageView ID="BlockingTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:Literal ID="BlockingWeightSummary" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" />
<asp:TextBox ID="WeightThresholdBox" runat="server" />
<evb:GlobalizedCheckbox ID="chkEnableSMTPSpamBlocking" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" />
<asp:Literal ID="BlockingOutWeightSummary" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" />
<asp:TextBox ID="OutgoingWeightThresholdBox" runat="server" />
<evb:GlobalizedCheckbox ID="chkEnableOutgoingSMTPSpamBlocking" runat="server" />
<rad:PageView ID="OptionsTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" />
<asp:DropDownList ID="lstAutoResponseRestrictionOptions" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel26" runat="server" />
<asp:DropDownList ID="lstContentFilterBouncingRestrictionOptions" runat="server" />
<evb:GlobalizedCheckbox ID="chkAllowDomainOverride" runat="server" />
<evb:GlobalizedCheckbox ID="chkBounceBlocks" runat="server" />
<evb:GlobalizedCheckbox ID="chkUseProcFolder" runat="server" />
<evb:GlobalizedCheckbox ID="chkSkipIntraDomainSpamCheck" runat="server" />
<evb:GlobalizedCheckbox ID="chkSkipSpamChecksOnWhitelistedSmtpIPs" runat="server" />
<evb:GlobalizedCheckbox ID="chkEnableAutomaticCatchallResponses" runat="server" />
<rad:PageView ID="GatewaysTab" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid2" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu2" runat="server" />
</asp:Content>
