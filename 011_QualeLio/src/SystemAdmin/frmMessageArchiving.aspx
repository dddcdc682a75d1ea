<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmMessageArchiving" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAdd" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<asp:Table ID="tblRules" runat="server" />
</asp:Content>
