<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmViewLogs" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSearch" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" />
<evb:ButtonBarIcon ID="btnDownload" runat="server" ResourceIDGlobal="@Download" ImageFile="Download.png" />
<table id="tblSelect" runat="server">
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Date" /></td><td><rad:RadDatePicker ID="dtDate" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@LogType" /></td><td><asp:DropDownList ID="ddType" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="@SearchString" /></td><td><asp:TextBox ID="txtSearchString" runat="server" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkRelated" runat="server" ResourceIDGlobal="@IncludeRelatedEntries" /></td></tr>
</table>
<table id="tblResults" runat="server" visible="false">
	<tr><td><asp:TextBox ID="txtResults" runat="server" TextMode="MultiLine" Rows="25" Columns="120" ReadOnly="true" /></td></tr>
</table>
</asp:Content>
