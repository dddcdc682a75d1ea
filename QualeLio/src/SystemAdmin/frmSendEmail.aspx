<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSendEmail" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSend" runat="server" ResourceIDGlobal="@Send" ImageFile="Send.png" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@From" /></td><td><asp:TextBox ID="txtFrom" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@To" /></td><td><asp:DropDownList ID="ddTo" runat="server" AutoPostBack="true" /></td></tr>
	<tr id="trTo" runat="server" visible="false"><td><evb:GlobalizedLabel ID="GL4" runat="server" /></td><td><asp:TextBox ID="txtTo" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@ToHeader" /></td><td><asp:TextBox ID="txtToHeader" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="txtSubject" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Message" /></td><td><asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" Rows="10" /><rad:RadEditor ID="editorBody" runat="server" /></td></tr>
</table>
</asp:Content>
