<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Alerts.frmAlertAction" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<asp:DropDownList ID="ddActionType" runat="server" />
<asp:Table ID="InputsTable" EnableViewState="false" runat="server" />
</asp:Content>
