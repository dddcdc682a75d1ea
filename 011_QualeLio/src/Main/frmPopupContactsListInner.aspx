<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupContactsListInner" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:HoverGrid ID="HoverGridResults" runat="server" />
<asp:LinkButton ID="btnSubmit" runat="server" />
</asp:Content>
