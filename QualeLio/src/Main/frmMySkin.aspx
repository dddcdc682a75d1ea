<%@ Page Language="C#" Inherits="QualeLio.Main.frmMySkin" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="SaveTextImageButton" OnClick="SaveTextImageButton_Click" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<table id="tblSkinning" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Skin" /></td><td><asp:DropDownList ID="lstSkins" runat="server" /></td></tr>
</table>
</asp:Content>
