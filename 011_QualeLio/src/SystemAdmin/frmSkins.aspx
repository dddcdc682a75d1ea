<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSkins" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<table id="tblSkinning" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:DropDownList ID="lstSkins" runat="server" />
<asp:CheckBox ID="chkEnableDomainOverride" runat="server" />
</asp:Content>
