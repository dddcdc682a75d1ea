<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Sharing.frmMappedFolder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnConnect" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:GlobalizedLabel ID="lblFolderTypeLabel" runat="server" />
<asp:Label ID="lblFolderType" runat="server" />
<evb:GlobalizedLabel ID="lblFolderUsernameLabel" runat="server" />
<asp:Label ID="lblFolderUsername" runat="server" />
<evb:GlobalizedLabel ID="lblFolderOriginalNameLabel" runat="server" />
<asp:Label ID="lblFolderOriginalName" runat="server" />
<evb:GlobalizedLabel ID="lblFolderAccessLabel" runat="server" />
<asp:Label ID="lblFolderAccess" runat="server" />
<evb:GlobalizedLabel ID="lblFolderFriendlyNameLabel" runat="server" />
<asp:TextBox ID="txtFolderFriendlyName" runat="server" />
</asp:Content>
