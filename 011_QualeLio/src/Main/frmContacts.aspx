<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContacts" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAddContact" runat="server" />
<evb:ButtonBarIcon ID="btnImportVcard" runat="server" />
<asp:Table ID="tblContacts" runat="server" />
</asp:Content>
