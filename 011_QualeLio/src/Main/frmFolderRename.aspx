<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolderRename" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelButton" runat="server" />
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<asp:Label ID="InjectScript" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<evb:GlobalizedLabel ID="lblRenameSharedWarning" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:Label ID="lblOldFolderName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:HyperTextBox ID="txtFolderName" runat="server" />
</asp:Content>
