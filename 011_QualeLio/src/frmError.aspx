<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.frmError" MasterPageFile="~/MasterPages/Horizon/Error.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Label ID="lblMessage" runat="server" />
</asp:Content>
