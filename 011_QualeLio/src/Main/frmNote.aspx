<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmNote" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnManageCategories" runat="server" />
<evb:ButtonBarIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" PageViewID="CategoriesTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server"></rad:PageView>
	<rad:PageView ID="CategoriesTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:DropDownList ID="lstColors" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtNote" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Table ID="tblCategories" runat="server" />
<asp:TextBox ID="txtCategoryCount" runat="server" />
<asp:TextBox ID="txtCategories" runat="server" />
<asp:LinkButton ID="lnkRefresh" runat="server" />
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="GenericWindow" runat="server" />
</asp:Content>
