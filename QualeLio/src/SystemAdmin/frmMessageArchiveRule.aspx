<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmMessageArchiveRule" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmMessageArchiving.aspx" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" ResourceIDGlobal="@Domain" /></td><td><asp:DropDownList ID="ddDomain" runat="server" /><asp:Label ID="lblDomain" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@ArchivePath" /></td><td><asp:TextBox ID="txtArchivePath" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Direction" /></td><td><asp:DropDownList ID="lstDirection" runat="server" /></td></tr>
</table>
</asp:Content>
