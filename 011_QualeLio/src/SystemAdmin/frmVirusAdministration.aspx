<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmVirusAdministration" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" />
		<rad:Tab ID="Tab2" />
		<rad:Tab ID="Tab3" />
		<rad:Tab ID="Tab4" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="OptionsTab" runat="server" />
<asp:CheckBox ID="chkClamEnabled" runat="server" />
<asp:CheckBox ID="chkEnabled" runat="server" />
<asp:CheckBox ID="chkCommandEnabled" runat="server" />
<rad:PageView ID="ClamTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<asp:TextBox ID="txtClamIPAddress" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
<asp:TextBox ID="txtClamPort" runat="server" />
<evb:GlobalizedCheckbox ID="chkClamRemote" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtClamTimeout" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:TextBox ID="txtClamFailures" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" />
<asp:Literal ID="litLastUpdate" runat="server" />
<asp:Literal ID="litUpdate" runat="server" />
<uc:SkinTextImageButton ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" />
<rad:PageView ID="ServiceTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtPath" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:DropDownList ID="lstAction" runat="server" />
<rad:PageView ID="CommandTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" />
<asp:TextBox ID="txtCommandLine" runat="server" />
</asp:Content>
