<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmGAL" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Table ID="tblUsers" runat="server" />
</asp:Content>
