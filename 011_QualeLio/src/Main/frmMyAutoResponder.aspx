<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMyAutoResponder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<asp:UpdatePanel ID="Update2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" PageViewID="SetupTab" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="Update1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server"></rad:PageView>
	<rad:PageView ID="SetupTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<asp:CheckBox ID="chkEnabled" runat="server" />
<asp:Label ID="lblAutoRespondOnDirectMailOnly" runat="server" />
<asp:CheckBox ID="chkAutoRespondOnDirectMailOnly" runat="server" />
<asp:CheckBox ID="chkLimit" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtSubject" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:DropDownList ID="drpOptions" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtBody" runat="server" />
<rad:RadEditor ID="RadAutoResponse" runat="server" />
</asp:Content>
