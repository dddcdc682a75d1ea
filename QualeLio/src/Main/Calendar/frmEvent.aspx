<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Calendar.frmEvent" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="DeleteImageButton" runat="server" ResourceIDGlobal="@Delete" ImageFile="Delete.png" />
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="SubjectBox" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Location" /></td><td><asp:TextBox ID="LocationBox" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@StartTime" /></td><td><rad:RadDateTimePicker ID="StartDatePicker" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@EndTime" /></td><td><rad:RadDateTimePicker ID="EndDatePicker" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Description" /></td><td><evb:ValidatedTextBox ID="DescriptionBox" runat="server" TextMode="MultiLine" Rows="10" Columns="60" /></td></tr>
</table>
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
</asp:Content>
