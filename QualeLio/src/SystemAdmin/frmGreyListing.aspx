<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmGreyListing" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<table id="tblDefaultGroupNoteTitle" runat="server">
	<tr><td></td><td><asp:CheckBox ID="chkEnabled" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel4" runat="server" ResourceIDGlobal="@BlockPeriod" /></td><td><asp:TextBox ID="txtBlockPeriod" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@PassPeriod" /></td><td><asp:TextBox ID="txtPassPeriod" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel3" runat="server" ResourceIDGlobal="@RecordExpiration" /></td><td><asp:TextBox ID="txtRecordExpiration" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Days" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkUserOverride" runat="server" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkGreyListSmartHost" runat="server" ResourceIDGlobal="@GreylistSmartHost" /></td></tr>
</table>
</asp:Content>
