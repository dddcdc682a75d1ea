<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmChangePasswordWizard" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<asp:TextBox ID="txtPassword" TextMode="Password" runat="server" />
<asp:TextBox ID="txtConfirmPassword" TextMode="Password" runat="server" />
</asp:Content>
