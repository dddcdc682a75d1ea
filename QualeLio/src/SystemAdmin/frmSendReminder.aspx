<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSendReminder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSend" runat="server" ResourceIDGlobal="@Send" ImageFile="Send.png" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@To" /></td><td><asp:DropDownList ID="ddTo" runat="server" AutoPostBack="true" /></td></tr>
	<tr id="trTo" runat="server" visible="false"><td><evb:GlobalizedLabel ID="GL4" runat="server" /></td><td><asp:TextBox ID="txtTo" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="txtSubject" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Message" /></td><td><asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" Rows="10" /></td></tr>
</table>
</asp:Content>
