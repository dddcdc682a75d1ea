<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmCustomHeader" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmSpamLists.aspx?edit=f04bac30e3e5ffacb3405bcaa14ca440" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Header" /></td><td><evb:ValidatedTextBox ID="txtHeader" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Value" /></td><td><evb:ValidatedTextBox ID="txtValue" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Weight" /></td><td><evb:ValidatedTextBox ID="txtWeight" runat="server" /></td></tr>
</table>
</asp:Content>
