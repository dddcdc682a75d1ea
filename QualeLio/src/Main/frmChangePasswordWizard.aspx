<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmChangePasswordWizard" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@NewPassword" /></td><td><asp:TextBox ID="txtPassword" TextMode="Password" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ConfirmPassword" /></td><td><asp:TextBox ID="txtConfirmPassword" TextMode="Password" runat="server" /></td></tr>
</table>
</asp:Content>
