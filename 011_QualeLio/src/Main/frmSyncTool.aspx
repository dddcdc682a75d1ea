<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSyncTool" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<table id="DetailsTable" runat="server"><tr><td></td></tr></table>
<evb:HoverGrid ID="ProductsGrid" runat="server" />
<table id="Table1" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" />
<table><tr><td id="tdProducts" runat="server"></td></tr></table>
</asp:Content>
