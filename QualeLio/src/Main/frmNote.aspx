<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmNote" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnManageCategories" runat="server" ResourceIDGlobal="@ManageCategories" ImageFile="Categories.png" NavigateURL="frmPopupContactCategories.aspx" NavigateTarget="_blank" />
	<evb:ButtonBarIcon ID="btnDelete" runat="server" ResourceIDGlobal="@Delete" ImageFile="Delete.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" Text="@Options" />
		<rad:Tab ID="Tab2" PageViewID="CategoriesTab" Text="@Categories" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Color" /></td><td><asp:DropDownList ID="lstColors" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Note" /></td><td><asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" Rows="10" Columns="60" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="CategoriesTab" runat="server">
		<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<asp:Table ID="tblCategories" runat="server" />
		<asp:TextBox ID="txtCategoryCount" runat="server" style="display:none" />
		<asp:TextBox ID="txtCategories" runat="server" style="display:none" />
		<asp:LinkButton ID="lnkRefresh" runat="server" Visible="false" />
	</rad:PageView>
</rad:RadMultiPage>
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="GenericWindow" runat="server" />
</asp:Content>
