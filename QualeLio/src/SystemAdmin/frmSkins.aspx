<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSkins" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<table id="tblSkinning" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@DefaultSkin" /></td><td><asp:DropDownList ID="lstSkins" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkEnableDomainOverride" runat="server" /></td></tr>
</table>
</asp:Content>
