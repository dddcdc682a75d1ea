<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmMessagePriorityOverride" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmMessagePriority.aspx" />
<table>
	<tr id="trAddressInput" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@EmailAddress" /></td><td><asp:TextBox ID="txtAddress" runat="server" /></td></tr>
	<tr id="trAddressLabel" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@EmailAddress" /></td><td><asp:Label ID="lblAddress" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" ResourceIDGlobal="@MessageDeliveryPriority" /></td><td><asp:DropDownList ID="lstPriority" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Description" /></td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
</table>
</asp:Content>
