<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmMessageArchiveRule" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" />
<asp:DropDownList ID="ddDomain" runat="server" />
<asp:Label ID="lblDomain" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtArchivePath" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:DropDownList ID="lstDirection" runat="server" />
</asp:Content>
