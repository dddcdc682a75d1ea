<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditCustomReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveIcon" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveIcon_Click" />
	<evb:ButtonBarIcon ID="AddIcon" runat="server" ResourceIDGlobal="@AddReportItem" ImageFile="Add.png" OnClick="AddIcon_Click" />
	<evb:ButtonBarIcon ID="EditIcon" runat="server" ResourceIDGlobal="@Edit" ImageFile="Icons/Edit.png" OnClick="EditIcon_Click" />
	<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" OnClick="DeleteIcon_Click" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="tabEditCustomReport" runat="server" Text="@CustomReport" />
		<rad:Tab ID="tabEditReportItems" runat="server" Text="@ReportItems" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="PV1" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="NameLabel" runat="server" ResourceIDGlobal="@Name" /></td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="DateRangeLabel" runat="server" ResourceIDGlobal="@DefaultDateRange" /></td><td><asp:DropDownList ID="drpDateRange" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PV2" runat="server">
		<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
