<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Sharing.frmMyShares" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<asp:Table ID="tblShares" runat="server" />
</asp:Content>
