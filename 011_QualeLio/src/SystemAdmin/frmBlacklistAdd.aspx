<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmBlackListAdd" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<table id="maintable" runat="server"><tr><td></td></tr></table>
<table><tr id="IPEditRow1" runat="server"><td></td></tr></table>
<table><tr id="IPEditRow2" runat="server"><td></td></tr></table>
<table><tr id="IPEditRow3" runat="server"><td></td></tr></table>
<table><tr id="trImap" runat="server"><td></td></tr></table>
<table><tr id="trGreylist" runat="server"><td></td></tr></table>
<asp:CheckBox ID="AddSMTPBox" runat="server" />
<asp:CheckBox ID="AddPOPBox" runat="server" />
<asp:CheckBox ID="AddIMAPBox" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnPopupSave" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<evb:ValidatedTextBox ID="AddIPAddress" runat="server" CheckIsIPAddress="true" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<evb:ValidatedTextBox ID="AddIPRangeStart" runat="server" CheckIsIPAddress="true" />
<evb:ValidatedTextBox ID="AddIPRangeStop" runat="server" CheckIsIPAddress="true" />
<evb:GlobalizedCheckbox ID="AddGreyListBox" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
</asp:Content>
