<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmDeleteConfirm" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelButton" runat="server" />
<evb:ButtonBarIcon ID="SaveButton" runat="server" />
<evb:ButtonBarIcon ID="DeleteButton" runat="server" />
<asp:Label ID="InjectScript" runat="server" />
<asp:Label ID="lblConfirm" runat="server" />
</asp:Content>
