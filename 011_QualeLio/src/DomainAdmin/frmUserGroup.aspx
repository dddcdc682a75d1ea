<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmUserGroup" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="groupNameBox" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:ListBox ID="listUsers" runat="server" />
</asp:Content>
