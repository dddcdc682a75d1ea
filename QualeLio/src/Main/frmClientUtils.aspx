<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmClientUtils" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<p><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" /></p>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
