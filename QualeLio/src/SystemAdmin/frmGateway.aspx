<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmGateway" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmGatewayList.aspx" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Options" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" Text="@Details" PageViewID="DetailsTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table id="tblPopRetrievalSettings" runat="server">
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@ServerAddress" /></td><td><asp:TextBox ID="txtGatewayAddress" runat="server" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="chkEnabled" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkRequireAuth" runat="server" ResourceIDGlobal="@RequireAuthentication" /></td></tr>
			<tr id="trRequireUser" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@AuthenticationUsername" /></td><td><asp:TextBox ID="txtAuthUsername" runat="server" /></td></tr>
			<tr id="trRequireAuth" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@AuthenticationPassword" /></td><td><asp:TextBox ID="txtAuthPassword" runat="server" /></td></tr>
			<tr id="trPriorityRange" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@PriorityRange" /></td><td><asp:DropDownList ID="lstPriorityLow" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@To" /> <asp:DropDownList ID="lstPriorityHigh" runat="server" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="chkIsSmarterMailServer" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="DetailsTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@WebInterfaceURL" /></td><td><asp:TextBox ID="txtSmarterMailUrl" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@AdminUsername" /></td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" /></td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
