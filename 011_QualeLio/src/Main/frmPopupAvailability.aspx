<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupAvailability" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="OKImageButton" runat="server" />
<evb:ButtonBarIcon ID="NextDate" runat="server" />
<evb:ButtonBarIcon ID="PreviousDate" runat="server" />
<asp:Literal ID="DateLiteral" runat="server" />
<asp:Literal ID="ImageLiteral" runat="server" />
</asp:Content>
