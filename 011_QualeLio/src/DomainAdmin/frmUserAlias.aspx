<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmUserAlias" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="Tab1" runat="server" />
<rad:Tab ID="Tab2" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="OptionsTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:ValidatedTextBox ID="txtName" runat="server" />
<asp:Label ID="lblDomain" runat="server" />
<table><tr id="trGreyList" runat="server"><td></td></tr></table>
<evb:GlobalizedCheckbox ID="chkBypassGreylist" runat="server" />
<rad:PageView ID="DetailsTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtEmails" runat="server" />
</asp:Content>
