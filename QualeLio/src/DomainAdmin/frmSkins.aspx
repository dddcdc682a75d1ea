<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmSkins" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<uc:SkinTextImageButton ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
</div>
<table id="tblSkinning" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Skin" /></td><td><asp:DropDownList ID="lstSkins" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkEnableUserOverride" runat="server" /></td></tr>
</table>
</asp:Content>
