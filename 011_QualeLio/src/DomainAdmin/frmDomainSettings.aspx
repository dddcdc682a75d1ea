<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="tabSkin" runat="server" />
<rad:Tab ID="tabRedirect" runat="server" />
<rad:Tab ID="tabSharing" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="PageViewSkin" runat="server" />
<table id="tblSkinning" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:DropDownList ID="lstDomainSkins" runat="server" />
<evb:GlobalizedCheckbox ID="chkEnableUserOverride" runat="server" />
<rad:PageView ID="PageViewRedirect" runat="server" />
<evb:GlobalizedCheckbox ID="chkOverride" runat="server" />
<table><tr id="trDefaults" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:Label ID="lblDefaults" runat="server" />
<table><tr id="trSettings" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GL1" runat="server" />
<evb:ValidatedTextBox ID="txtDomainUrl" runat="server" />
<evb:GlobalizedCheckbox ID="chkRedirect" runat="server" />
<rad:PageView ID="PageViewSharing" runat="server" />
<evb:GlobalizedCheckbox ID="chkAllowAvailability" runat="server" />
</asp:Content>
