<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmTask" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnManageCategories" runat="server" />
<evb:ButtonBarIcon ID="DeleteImageButton" runat="server" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab3" PageViewID="DescriptionTab" />
		<rad:Tab ID="Tab2" PageViewID="CategoriesTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server"></rad:PageView>
	<rad:PageView ID="DescriptionTab" runat="server"></rad:PageView>
	<rad:PageView ID="CategoriesTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" />
<asp:TextBox ID="SubjectBox" runat="server" />
<asp:UpdatePanel ID="UP0" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<rad:RadDateTimePicker ID="StartDatePicker" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<rad:RadDateTimePicker ID="EndDatePicker" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" />
<asp:DropDownList ID="ReminderDropDown" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:DropDownList ID="ComboPriority" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:DropDownList ID="ComboStatus" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:DropDownList ID="ComboPercent" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" />
<evb:ValidatedTextBox ID="DescriptionBox" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Table ID="tblCategories" runat="server" />
<asp:TextBox ID="txtCategoryCount" runat="server" />
<asp:TextBox ID="txtCategories" runat="server" />
<asp:LinkButton ID="lnkRefresh" runat="server" />
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="GenericWindow" runat="server" />
</asp:Content>
