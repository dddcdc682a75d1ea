<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmVirusAdministration" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Options" />
		<rad:Tab ID="Tab2" Text="@ClamAV" />
		<rad:Tab ID="Tab3" Text="@RealTimeScanning" />
		<rad:Tab ID="Tab4" Text="@CommandLine" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkClamEnabled" runat="server" AutoPostBack="true" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnabled" runat="server" AutoPostBack="true" /></td></tr>
			<tr><td><asp:CheckBox ID="chkCommandEnabled" runat="server" AutoPostBack="true" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="ClamTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@IPAddress" /></td><td><asp:TextBox ID="txtClamIPAddress" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@Port" /></td><td><asp:TextBox ID="txtClamPort" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkClamRemote" runat="server" ResourceIDGlobal="@ClamAVIsRemote" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Timeout" /></td><td><asp:TextBox ID="txtClamTimeout" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Seconds" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@FailuresBeforeRestart" /></td><td><asp:TextBox ID="txtClamFailures" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" ResourceIDGlobal="@VirusDefinitionsUpdated" /></td><td><asp:Literal ID="litLastUpdate" runat="server" /> <asp:Literal ID="litUpdate" runat="server" /> <uc:SkinTextImageButton ID="btnUpdate" runat="server" ResourceIDGlobal="@Update" OnClick="btnUpdate_Click" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="ServiceTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@QuarantineDirectory" /></td><td><asp:TextBox ID="txtPath" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="lstAction" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="CommandTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" ResourceIDGlobal="@CommandLine" /></td><td><asp:TextBox ID="txtCommandLine" runat="server" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
