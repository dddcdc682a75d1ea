<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<uc:SkinTextImageButton ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmFolders.aspx" />
<p><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDPage="Explanation" /></p>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@FolderName" /></td><td><evb:ValidatedTextBox ID="txtFolderName" runat="server" /></td></tr>
</table>
</asp:Content>
