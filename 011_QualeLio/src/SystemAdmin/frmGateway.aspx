<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmGateway" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="Tab1" runat="server" />
<rad:Tab ID="Tab2" runat="server" />
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="OptionsTab" runat="server" />
<table id="tblPopRetrievalSettings" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtGatewayAddress" runat="server" />
<asp:CheckBox ID="chkEnabled" runat="server" />
<table><tr id="trRequireUser" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<asp:TextBox ID="txtAuthUsername" runat="server" />
<evb:GlobalizedCheckbox ID="chkRequireAuth" runat="server" />
<table><tr id="trRequireAuth" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:TextBox ID="txtAuthPassword" runat="server" />
<table><tr id="trPriorityRange" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:DropDownList ID="lstPriorityLow" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="lstPriorityHigh" runat="server" />
<asp:CheckBox ID="chkIsSmarterMailServer" runat="server" />
<rad:PageView ID="DetailsTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtSmarterMailUrl" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtUserName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:TextBox ID="txtPassword" runat="server" />
</asp:Content>
