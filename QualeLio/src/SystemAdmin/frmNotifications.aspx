<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmNotifications" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Label ID="resultsLabel" runat="server" />
</asp:Content>
