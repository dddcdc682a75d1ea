<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
<uc:SkinTextImageButton ID="CancelTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:ValidatedTextBox ID="txtFolderName" runat="server" />
</asp:Content>
