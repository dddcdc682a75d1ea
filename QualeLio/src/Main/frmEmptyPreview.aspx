<%@ Page Language="C#" Inherits="QualeLio.Main.frmEmptyPreview" MasterPageFile="~/MasterPages/Horizon/InnerPreview.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<p><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@NoItemSelected" /></p>
</asp:Content>
