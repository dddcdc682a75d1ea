<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmComposeInner" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="AttachmentsIframe" Src="~/UserControls/PanelBarTemplates/AttachmentsIframe.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SendImagebutton" runat="server" ResourceIDGlobal="@Send" ImageFile="Icons/Send.png" />
<evb:ButtonBarIcon ID="SaveImagebutton" runat="server" ResourceIDGlobal="@SaveDraft" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Message" PageViewID="ComposeTab" />
		<rad:Tab ID="Tab2" Text="@Attachments" PageViewID="AttachTab" />
		<rad:Tab ID="Tab3" Text="@Options" PageViewID="OptionsTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="ComposeTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@To" /></td><td><rad:RadComboBox ID="txtTo" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@CC" /></td><td><rad:RadComboBox ID="txtCC" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@BCC" /></td><td><rad:RadComboBox ID="txtBCC" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="txtSubject" runat="server" Columns="60" /></td></tr>
			<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Message" /></td><td><asp:TextBox ID="PlainTextBox1" runat="server" TextMode="MultiLine" Rows="15" Columns="80" /><rad:RadEditor ID="RadText" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="AttachTab" runat="server">
		<ascx:AttachmentsIframe ID="AttachmentsIFrame" runat="server" />
		<asp:ListBox ID="lstRealAttachments" runat="server" style="display:none" />
	</rad:PageView>
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr id="fromRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@From" /></td><td><asp:DropDownList ID="ddFromList" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Priority" /></td><td><asp:DropDownList ID="drpMessagePriority" runat="server" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="chkReadReceipt" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="BlankTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<span id="keepaliveIFrame" runat="server"></span>
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Timer ID="tmrAutoSave" runat="server" />
<asp:LinkButton ID="AttachmentError" runat="server" style="display:none" />
<asp:HiddenField ID="HiddenGuid" runat="server" />
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="GenericWindow" runat="server" />
</asp:Content>
