<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmRss_Body" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<h3><asp:Literal ID="litTitle" runat="server" /></h3>
<p><asp:Literal ID="litDesc" runat="server" /></p>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:Literal ID="litSub" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Date" /></td><td><asp:Literal ID="litDate" runat="server" /></td></tr>
</table>
<div><asp:Literal ID="litArticle" runat="server" /></div>
</asp:Content>
