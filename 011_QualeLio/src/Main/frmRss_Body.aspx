<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmRss_Body" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Literal ID="litTitle" runat="server" />
<asp:Literal ID="litDesc" runat="server" />
<asp:Literal ID="litSub" runat="server" />
<asp:Literal ID="litDate" runat="server" />
<asp:Literal ID="litArticle" runat="server" />
</asp:Content>
