<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmWelcome" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="HelpButton" runat="server" />
<span id="divNormalPage" runat="server"></span>
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="NextTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="BackTextImageButton" runat="server" />
<asp:Literal ID="LeftTextAreaPreface" runat="server" />
<asp:Literal ID="LeftTextArea" runat="server" />
<asp:Label ID="lblProgress" runat="server" />
<table id="tblPage1" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="G9" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<evb:ValidatedTextBox ID="txtHostName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:ValidatedTextBox ID="txtAdminUsername" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtAdminPassword" runat="server" />
<asp:Label ID="lblOptionalPass" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" />
<asp:TextBox ID="txtVerifyAdminPassword" runat="server" />
<asp:Label ID="lblOptionalVerifyPass" runat="server" />
<table id="tblPage2" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel9" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:ValidatedTextBox ID="txtDns1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:ValidatedTextBox ID="txtDns2" runat="server" />
<table id="tblPage3" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel10" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<evb:ValidatedTextBox ID="txtDomainsPath" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" />
<evb:ValidatedTextBox ID="txtSpoolPath" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<evb:ValidatedTextBox ID="txtLogsPath" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<evb:ValidatedTextBox ID="txtPopRetrievalPath" runat="server" />
<table id="tblPage4" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel11" runat="server" />
<asp:CheckBox ID="chkEnableSpamAssassin" runat="server" />
<table id="tblPage5" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel12" runat="server" />
<asp:CheckBox ID="chkEnableClamAV" runat="server" />
<asp:TextBox ID="txtPageNumber" runat="server" />
</asp:Content>
