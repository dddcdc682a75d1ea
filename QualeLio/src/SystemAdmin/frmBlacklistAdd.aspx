<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmBlackListAdd" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="btnPopupSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" Visible="false" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
<table id="maintable" runat="server">
	<tr id="IPEditRow1" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@IPAddress" /></td><td><evb:ValidatedTextBox ID="AddIPAddress" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr id="IPEditRow2" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@IPRangeStart" /></td><td><evb:ValidatedTextBox ID="AddIPRangeStart" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr id="IPEditRow3" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@IPRangeEnd" /></td><td><evb:ValidatedTextBox ID="AddIPRangeStop" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Description" /></td><td><asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="AddSMTPBox" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="AddPOPBox" runat="server" /></td></tr>
	<tr id="trImap" runat="server"><td></td><td><asp:CheckBox ID="AddIMAPBox" runat="server" /></td></tr>
	<tr id="trGreylist" runat="server"><td></td><td><evb:GlobalizedCheckbox ID="AddGreyListBox" runat="server" ResourceIDGlobal="@DisableGreylisting" /></td></tr>
</table>
</asp:Content>
