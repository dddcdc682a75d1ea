<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMyAutoResponder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<asp:UpdatePanel ID="Update2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Options" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" Text="@Message" PageViewID="SetupTab" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="Update1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkEnabled" runat="server" AutoPostBack="true" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAutoRespondOnDirectMailOnly" runat="server" /> <asp:Label ID="lblAutoRespondOnDirectMailOnly" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkLimit" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="SetupTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="txtSubject" runat="server" Columns="60" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Format" /></td><td><asp:DropDownList ID="drpOptions" runat="server" AutoPostBack="true" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Message" /></td><td><asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" Columns="80" /><rad:RadEditor ID="RadAutoResponse" runat="server" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
