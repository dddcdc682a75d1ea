<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmSkins" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<table id="tblSkinning" runat="server"><tr><td></td></tr></table>
<asp:CheckBox ID="chkEnableUserOverride" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:DropDownList ID="lstSkins" runat="server" />
<uc:SkinTextImageButton ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
</asp:Content>
