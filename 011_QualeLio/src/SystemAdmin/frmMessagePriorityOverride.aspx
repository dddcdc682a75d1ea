<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmMessagePriorityOverride" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<table><tr id="trAddressInput" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtAddress" runat="server" />
<table><tr id="trAddressLabel" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:Label ID="lblAddress" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" />
<asp:DropDownList ID="lstPriority" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
</asp:Content>
