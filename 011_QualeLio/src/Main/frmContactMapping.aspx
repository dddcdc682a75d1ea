<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContactMapping" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnContinue" runat="server" />
<span id="tdMapFieldsContainer" runat="server"></span>
</asp:Content>
