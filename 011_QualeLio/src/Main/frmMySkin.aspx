<%@ Page Language="C#" Inherits="QualeLio.Main.frmMySkin" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="SaveTextImageButton" OnClick="SaveTextImageButton_Click" runat="server" />
<table id="tblSkinning" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:DropDownList ID="lstSkins" runat="server" />
</asp:Content>
