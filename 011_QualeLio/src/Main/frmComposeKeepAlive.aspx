<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmComposeKeepAlive" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Label ID="lblContent" runat="server" />
</asp:Content>
