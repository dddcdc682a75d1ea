<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmClientUtils" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" />
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
