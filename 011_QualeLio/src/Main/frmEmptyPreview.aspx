<%@ Page Language="C#" Inherits="QualeLio.Main.frmEmptyPreview" MasterPageFile="~/MasterPages/Horizon/InnerPreview.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
</asp:Content>
