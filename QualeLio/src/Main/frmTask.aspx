<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmTask" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnManageCategories" runat="server" ResourceIDGlobal="@ManageCategories" ImageFile="Categories.png" NavigateURL="frmPopupContactCategories.aspx" NavigateTarget="_blank" />
	<evb:ButtonBarIcon ID="DeleteImageButton" runat="server" ResourceIDGlobal="@Delete" ImageFile="Delete.png" />
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" Text="@Options" />
		<rad:Tab ID="Tab3" PageViewID="DescriptionTab" Text="@Description" />
		<rad:Tab ID="Tab2" PageViewID="CategoriesTab" Text="@Categories" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<asp:UpdatePanel ID="UP0" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<table>
			<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="SubjectBox" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@StartDate" /></td><td><rad:RadDateTimePicker ID="StartDatePicker" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@DueDate" /></td><td><rad:RadDateTimePicker ID="EndDatePicker" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" ResourceIDGlobal="@Reminder" /></td><td><asp:DropDownList ID="ReminderDropDown" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@Priority" /></td><td><asp:DropDownList ID="ComboPriority" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Status" /></td><td><asp:DropDownList ID="ComboStatus" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@PerComplete" /></td><td><asp:DropDownList ID="ComboPercent" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="DescriptionTab" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" ResourceIDGlobal="@Description" /></td><td><evb:ValidatedTextBox ID="DescriptionBox" runat="server" TextMode="MultiLine" Rows="10" Columns="60" /></td></tr>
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
