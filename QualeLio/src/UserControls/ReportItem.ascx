<%@ Control Language="C#" Inherits="QualeLio.UserControls.ReportItem" %>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Name" /></td><td><asp:TextBox ID="txtChart1Name" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@TimeOffset" /></td><td><asp:TextBox ID="txtChart1TimeOffset" runat="server" /> <asp:DropDownList ID="ddChart1OffsetType" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@TimeSpan" /></td><td><asp:DropDownList ID="ddChart1TimeSpan" runat="server" /></td></tr>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@ChartItems" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1CPU" runat="server" ResourceIDGlobal="@CPU" /></td><td><asp:DropDownList ID="chkChart1CPUColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1Memory" runat="server" ResourceIDGlobal="@Memory" /></td><td><asp:DropDownList ID="chkChart1MemoryColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1SMTP" runat="server" ResourceIDGlobal="@SMTP" /></td><td><asp:DropDownList ID="chkChart1SMTPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1POP" runat="server" ResourceIDGlobal="@POP" /></td><td><asp:DropDownList ID="chkChart1POPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1IMAP" runat="server" ResourceIDGlobal="@IMAP" /></td><td><asp:DropDownList ID="chkChart1IMAPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1Delivery" runat="server" ResourceIDGlobal="@Delivery" /></td><td><asp:DropDownList ID="chkChart1DeliveryColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1POPRet" runat="server" ResourceIDGlobal="@POPRetrieval" /></td><td><asp:DropDownList ID="chkChart1POPRetColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1SpoolCount" runat="server" ResourceIDGlobal="@SpoolCount" /></td><td><asp:DropDownList ID="chkChart1SpoolCountColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1SpamCount" runat="server" ResourceIDGlobal="@SpamCount" /></td><td><asp:DropDownList ID="chkChart1SpamCountColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1VirusCount" runat="server" ResourceIDGlobal="@VirusCount" /></td><td><asp:DropDownList ID="chkChart1VirusCountColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1LocalMessages" runat="server" ResourceIDGlobal="@LocalMessages" /></td><td><asp:DropDownList ID="chkChart1LocalMessagesColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1RemoteMessages" runat="server" ResourceIDGlobal="@RemoteMessages" /></td><td><asp:DropDownList ID="chkChart1RemoteMessagesColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1TotalMessages" runat="server" ResourceIDGlobal="@TotalMessages" /></td><td><asp:DropDownList ID="chkChart1TotalMessagesColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1OnlineUsers" runat="server" ResourceIDGlobal="@OnlineUsers" /></td><td><asp:DropDownList ID="chkChart1OnlineUsersColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1BlockedPOP" runat="server" ResourceIDGlobal="@BlockedPOP" /></td><td><asp:DropDownList ID="chkChart1BlockedPOPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1BlockedSMTP" runat="server" ResourceIDGlobal="@BlockedSMTP" /></td><td><asp:DropDownList ID="chkChart1BlockedSMTPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1BlockedIMAP" runat="server" ResourceIDGlobal="@BlockedIMAP" /></td><td><asp:DropDownList ID="chkChart1BlockedIMAPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1BlockedPOPIP" runat="server" ResourceIDGlobal="@BlockedPOPIP" /></td><td><asp:DropDownList ID="chkChart1BlockedPOPIPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1BlockedSMTPIP" runat="server" ResourceIDGlobal="@BlockedSMTPIP" /></td><td><asp:DropDownList ID="chkChart1BlockedSMTPIPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1BlockedIMAPIP" runat="server" ResourceIDGlobal="@BlockedIMAPIP" /></td><td><asp:DropDownList ID="chkChart1BlockedIMAPIPColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1SpamHigh" runat="server" ResourceIDGlobal="@SpamHigh" /></td><td><asp:DropDownList ID="chkChart1SpamHighColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1SpamMed" runat="server" ResourceIDGlobal="@SpamMedium" /></td><td><asp:DropDownList ID="chkChart1SpamMedColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1SpamLow" runat="server" ResourceIDGlobal="@SpamLow" /></td><td><asp:DropDownList ID="chkChart1SpamLowColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1GreyListBlock" runat="server" ResourceIDGlobal="@GreylistBlocked" /></td><td><asp:DropDownList ID="chkChart1GreyListBlockColor" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedCheckbox ID="chkChart1GreyListAllow" runat="server" ResourceIDGlobal="@GreylistAllowed" /></td><td><asp:DropDownList ID="chkChart1GreyListAllowColor" runat="server" /></td></tr>
</table>
