<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupAddToOutlook" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="OKImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel38" runat="server" />
</asp:Content>
