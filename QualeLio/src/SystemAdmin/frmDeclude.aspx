<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDeclude" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<table>
	<tr><td><evb:GlobalizedLabel ID="gl1" runat="server" ResourceIDGlobal="@Declude" /></td></tr>
	<tr><td><asp:Label ID="SplashLabel" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@Instructions" /></td></tr>
	<tr><td><asp:Label ID="InstructionLabel1" runat="server" /></td></tr>
	<tr><td><asp:Label ID="InstructionLabel2" runat="server" /></td></tr>
	<tr><td><asp:Label ID="InstructionLabel3" runat="server" /></td></tr>
</table>
</asp:Content>
