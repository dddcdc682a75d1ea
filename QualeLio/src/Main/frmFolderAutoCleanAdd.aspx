<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolderAutoCleanAdd" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmFolderAutoClean.aspx?view=true" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" ResourceIDGlobal="@Folder" /></td><td><asp:DropDownList ID="ddFolder" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Type" /></td><td><asp:DropDownList ID="drpType" runat="server" AutoPostBack="true" /></td></tr>
	<tr id="trDate" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@DeleteMessagesOlderThan" /></td><td><asp:TextBox ID="txtDays" runat="server" Columns="5" /> <evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Days" /></td></tr>
	<tr id="trSize1" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@WhenFolderSizeExceeds" /></td><td><asp:TextBox ID="txtBefore" runat="server" Columns="5" /> <evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" ResourceIDGlobal="@MB" /></td></tr>
	<tr id="trSize2" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@ReduceFolderSizeTo" /></td><td><asp:TextBox ID="txtAfter" runat="server" Columns="5" /> <evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@MB" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnable" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
</table>
</ContentTemplate></asp:UpdatePanel>
</asp:Content>
