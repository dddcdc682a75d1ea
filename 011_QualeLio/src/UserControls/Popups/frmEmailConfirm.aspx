<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmEmailConfirm" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelButton" runat="server" />
<evb:ButtonBarIcon ID="ConfirmButton" runat="server" />
<asp:Label ID="InjectScript" runat="server" />
<asp:Label ID="lblConfirm" runat="server" />
</asp:Content>
