<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainKeys" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<span id="GridButtons" runat="server">
		<evb:ButtonBarIcon ID="GenerateImageButton" runat="server" ResourceIDGlobal="@GenerateKey" ImageFile="Key.png" />
		<evb:ButtonBarIcon ID="TestDnsButton" runat="server" ResourceIDGlobal="@TestDns" ImageFile="Test.png" />
	</span>
</div>
<asp:UpdatePanel ID="Update2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" runat="server" Text="@Options" />
		<rad:Tab ID="Tab2" runat="server" Text="@Key" />
		<rad:Tab ID="Tab3" runat="server" Text="@Signing" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkEnabled" runat="server" AutoPostBack="true" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="CertificateTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL4" runat="server" ResourceIDGlobal="@Selector" /></td><td><asp:TextBox ID="txtSelector" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" ResourceIDGlobal="@KeySize" /></td><td><asp:DropDownList ID="lstKeySize" runat="server" /></td></tr>
			<tr><td colspan="2"><asp:Label ID="lblDomainKeyDnsNote" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL3" runat="server" ResourceIDGlobal="@DnsName" /></td><td><asp:TextBox ID="txtDnsName" runat="server" ReadOnly="true" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL1" runat="server" ResourceIDGlobal="@DnsValue" /></td><td><asp:TextBox ID="txtDnsValue" runat="server" TextMode="MultiLine" Rows="6" ReadOnly="true" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="SigningTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL6" runat="server" ResourceIDGlobal="@Canonicalization" /></td><td><asp:DropDownList ID="lstCanonicalization" runat="server" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
