<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupContactCategories" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="OKImageButton" runat="server" />
<asp:Label ID="lblScript" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtCategories" runat="server" />
</asp:Content>
