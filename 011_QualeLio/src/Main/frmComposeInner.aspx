<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmComposeInner" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="AttachmentsIframe" Src="~/UserControls/PanelBarTemplates/AttachmentsIframe.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SendImagebutton" runat="server" />
<evb:ButtonBarIcon ID="SaveImagebutton" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" />
		<rad:Tab ID="Tab2" />
		<rad:Tab ID="Tab3" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="BlankTab" runat="server"></rad:PageView>
	<rad:PageView ID="AttachTab" runat="server"></rad:PageView>
	<rad:PageView ID="ComposeTab" runat="server"></rad:PageView>
	<rad:PageView ID="OptionsTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<rad:RadComboBox ID="txtTo" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<rad:RadComboBox ID="txtCC" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<rad:RadComboBox ID="txtBCC" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:TextBox ID="txtSubject" runat="server" />
<asp:TextBox ID="PlainTextBox1" runat="server" TextMode="MultiLine" />
<rad:RadEditor ID="RadText" runat="server" />
<asp:ListBox ID="lstRealAttachments" runat="server" />
<ascx:AttachmentsIframe ID="AttachmentsIFrame" runat="server" />
<span id="keepaliveIFrame" runat="server"></span>
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Timer ID="tmrAutoSave" runat="server" />
<asp:LinkButton ID="AttachmentError" runat="server" />
<asp:HiddenField ID="HiddenGuid" runat="server" />
<table><tr id="fromRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="ddFromList" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:DropDownList ID="drpMessagePriority" runat="server" />
<asp:CheckBox ID="chkReadReceipt" runat="server" />
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="GenericWindow" runat="server" />
</asp:Content>
