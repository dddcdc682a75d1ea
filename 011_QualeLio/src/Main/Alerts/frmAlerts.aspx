<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Alerts.frmAlerts" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAdd" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<asp:Table ID="tblAlerts" runat="server" />
</asp:Content>
