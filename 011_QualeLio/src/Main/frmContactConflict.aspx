<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContactConflict" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnNewContact" runat="server" />
<evb:ButtonBarIcon ID="btnReplaceContact" runat="server" />
<evb:ButtonBarIcon ID="btnSkip" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<evb:GlobalizedLabel ID="lblNewContactTitle" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:Table ID="tblNewContact" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Table ID="tblReplacement" runat="server" />
<asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
