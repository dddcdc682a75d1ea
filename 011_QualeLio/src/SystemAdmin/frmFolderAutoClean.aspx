<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmFolderAutoClean" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="AddTextImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" />
		<rad:Tab ID="Tab2" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server" />
	<rad:PageView ID="FoldersTab" runat="server" />
</rad:RadMultiPage>
<asp:CheckBox ID="chkAllowDomainOverride" runat="server" />
<evb:GlobalizedCheckbox ID="chkAllowInbox" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
