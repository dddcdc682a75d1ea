<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmPasswordRequirements" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" ResourceIDGlobal="@MinimumPasswordLength" /></td><td><evb:ValidatedTextBox ID="txtPassLength" runat="server" /> <evb:GlobalizedCheckbox ID="chkPassLength" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkNumber" runat="server" ResourceIDGlobal="@RequireNumber" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkCapital" runat="server" ResourceIDGlobal="@RequireCapitalLetter" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkLower" runat="server" ResourceIDGlobal="@RequireLowercaseLetter" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSymbol" runat="server" ResourceIDGlobal="@RequireSymbol" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSameAsUsername" runat="server" ResourceIDGlobal="@PasswordNotUsername" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkPasswordRequirements" runat="server" ResourceIDGlobal="@DisablePasswordRequirements" /></td></tr>
</table>
</asp:Content>
