<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmAddRssFolder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="window.close();" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@ParentFolder" /></td><td><asp:DropDownList ID="ddFolders" runat="server" /></td></tr>
	<tr id="trOldName" runat="server" visible="false"><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@OldName" /></td><td><asp:Label ID="lblOldFolderName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@FolderName" /></td><td><evb:HyperTextBox ID="txtFolderName" runat="server" /></td></tr>
</table>
</asp:Content>
