<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmAddRss" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveNewFeed" OnClick="SaveNewFeed_Click" runat="server" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:DropDownList ID="ddFolders" runat="server" />
<evb:GlobalizedLabel ID="gl1" runat="server" />
<asp:TextBox ID="NewFeedName" runat="server" />
<evb:GlobalizedLabel ID="gl0" runat="server" />
<asp:TextBox ID="NewFeedURL" runat="server" />
</asp:Content>
