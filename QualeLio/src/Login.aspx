<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Login" MasterPageFile="~/MasterPages/Horizon/Login.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<table>
	<tr id="trTheError" runat="server"><td colspan="2"><asp:Label ID="TheError" runat="server" CssClass="Error" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Glbl1" runat="server" ResourceIDGlobal="@EmailAddress" /></td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Glbl3" runat="server" ResourceIDGlobal="@Password" /></td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Glbl4" runat="server" ResourceIDGlobal="@Language" /></td><td><asp:DropDownList ID="LanguageList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="LanguageList_SelectedIndexChanged" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Glbl2" runat="server" ResourceIDGlobal="@AutoLogin" /></td><td><asp:CheckBox ID="chkAutoLogin" runat="server" /></td></tr>
	<tr><td></td><td>
		<asp:ImageButton ID="btnEnterClick" runat="server" OnClick="btnEnterClick_Click" AlternateText="" Width="0" Height="0" />
		<evb:ButtonBarIcon ID="LoginImageButton" runat="server" ResourceIDGlobal="@Login" ImageFile="Icons/Login.png" OnClick="LoginImageButton_Click" />
		<evb:ButtonBarIcon ID="HelpImageButton" runat="server" ResourceIDGlobal="@Help" ImageFile="Icons/Help.png" NavigateTarget="_blank" />
	</td></tr>
</table>
</asp:Content>
