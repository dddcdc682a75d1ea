<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopRetrievalSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmPopRetrievalList.aspx" />
<table id="tblPopRetrievalSettings" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@ServerAddress" /></td><td><asp:TextBox ID="txtServerAddress" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Port" /></td><td><asp:TextBox ID="txtPort" runat="server" Text="110" Columns="6" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Username" /></td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" /></td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkApopAuthentication" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkLeaveMessageOnServer" runat="server" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkUseSSL" runat="server" ResourceIDGlobal="@UseSSL" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" ResourceIDPage="DownloadToFolder" /></td><td><asp:DropDownList ID="lstFolders" runat="server" /></td></tr>
</table>
</asp:Content>
