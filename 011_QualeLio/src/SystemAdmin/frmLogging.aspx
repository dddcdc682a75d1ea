<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmLogging" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="Tab1" runat="server" />
<rad:Tab ID="Tab2" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="OptionsTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="logPathBox" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:ValidatedTextBox ID="txtLogCleaningInterval" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
<evb:GlobalizedCheckbox ID="chkLogCleaningInterval" runat="server" />
<rad:PageView ID="DetailsTab" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="lstLogLevelDelivery" runat="server" />
<table><tr id="trImap" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<asp:DropDownList ID="lstLogLevelIMAP" runat="server" />
<table><tr id="LDAPRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel11" runat="server" />
<asp:DropDownList ID="lstLogLevelLDAP" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:DropDownList ID="lstLogMessageID" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" />
<asp:DropDownList ID="lstLogLevelEvents" runat="server" />
<table><tr id="SyncMLRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:DropDownList ID="lstLogLevelSyncML" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:DropDownList ID="lstLogLevelPOP" runat="server" />
<table><tr id="trPopRet" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:DropDownList ID="lstLogLevelPopRetrieval" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<asp:DropDownList ID="lstLogLevelSMTP" runat="server" />
</asp:Content>
