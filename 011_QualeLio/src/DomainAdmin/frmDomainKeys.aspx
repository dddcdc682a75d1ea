<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainKeys" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveImageButton" runat="server" />
<div id="GridButtons" runat="server"></div>
<evb:ButtonBarIcon ID="GenerateImageButton" runat="server" />
<evb:ButtonBarIcon ID="TestDnsButton" runat="server" />
<asp:UpdatePanel ID="Update2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" />
		<rad:Tab ID="Tab2" />
		<rad:Tab ID="Tab3" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="OptionsTab" runat="server" />
<asp:CheckBox ID="chkEnabled" runat="server" />
<rad:PageView ID="CertificateTab" runat="server" />
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL4" runat="server" />
<asp:TextBox ID="txtSelector" runat="server" />
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" />
<asp:DropDownList ID="lstKeySize" runat="server" />
<asp:Label ID="lblDomainKeyDnsNote" runat="server" />
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL3" runat="server" />
<asp:TextBox ID="txtDnsName" runat="server" />
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL1" runat="server" />
<asp:TextBox ID="txtDnsValue" runat="server" />
<rad:PageView ID="SigningTab" runat="server" />
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL6" runat="server" />
<asp:DropDownList ID="lstCanonicalization" runat="server" />
</asp:Content>
