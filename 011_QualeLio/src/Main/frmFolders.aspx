<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolders" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="AddImageButton" runat="server" />
<uc:SkinTextImageButton ID="PropogateImageButton" runat="server" />
<evb:HoverGrid ID="HoverGridResults" runat="server" />
<asp:Label ID="NavigationLabel" runat="server" />
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
