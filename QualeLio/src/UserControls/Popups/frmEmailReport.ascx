<%@ Control Language="C#" Inherits="QualeLio.UserControls.Popups.frmEmailReport" %>
<asp:Label ID="InjectScript" runat="server" />
<div>
	<evb:ButtonBarIcon ID="SendEmailButton" runat="server" ResourceIDGlobal="@Send" ImageFile="Send.png" OnClick="SendEmail_Click" />
	<evb:ButtonBarIcon ID="CancelIcon" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="window.close();" />
</div>
<asp:UpdatePanel ID="Update1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblResult" runat="server" />
<table>
	<tr><td><evb:GlobalizedLabel ID="lblReportItem" runat="server" ResourceIDGlobal="@ReportItem" /></td><td><asp:Label ID="lblReportItemContent" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@To" /></td><td><asp:TextBox ID="txtTo" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="@CC" /></td><td><asp:TextBox ID="txtCC" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblSubjectEmail" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="txtSubject" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblMessage" runat="server" ResourceIDGlobal="@Message" /></td><td><asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="6" /></td></tr>
	<tr><td><evb:AutoLabel ID="lblEmailFormat" runat="server" Text="@EmailFormat" /></td><td><asp:DropDownList ID="drpEmailFormat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpEmailFormat_SelectedIndexChanged" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkCharts" runat="server" /></td></tr>
</table>
<asp:HiddenField ID="HiddenGuid" runat="server" />
