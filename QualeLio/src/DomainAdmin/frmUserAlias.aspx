<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmUserAlias" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" runat="server" Text="@Options" />
		<rad:Tab ID="Tab2" runat="server" Text="@EmailAddresses" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@AliasName" /></td><td><evb:ValidatedTextBox ID="txtName" runat="server" /><asp:Label ID="lblDomain" runat="server" /></td></tr>
			<tr id="trGreyList" runat="server"><td></td><td><evb:GlobalizedCheckbox ID="chkBypassGreylist" runat="server" ResourceIDGlobal="@BypassGreylisting" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="DetailsTab" runat="server">
		<table>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@AliasEmailsHelp" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@EmailAddresses" /></td><td><asp:TextBox ID="txtEmails" runat="server" TextMode="MultiLine" Rows="8" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
