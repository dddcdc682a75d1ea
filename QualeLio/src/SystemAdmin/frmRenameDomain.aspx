<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmRenameDomain" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@DomainName" /></td><td><asp:Label ID="lblOldName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@NewDomainName" /></td><td><asp:TextBox ID="txtNewDomainName" runat="server" /></td></tr>
</table>
</asp:Content>
