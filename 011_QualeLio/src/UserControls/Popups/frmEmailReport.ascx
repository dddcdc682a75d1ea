<%@ Control Language="C#" Inherits="QualeLio.UserControls.Popups.frmEmailReport" %>
<asp:Label ID="InjectScript" runat="server" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" />
<evb:ButtonBarIcon ID="SendEmailButton" runat="server" OnClick="SendEmail_Click" />
<asp:UpdatePanel ID="Update1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblResult" runat="server" />
<evb:GlobalizedLabel ID="lblReportItem" runat="server" />
<asp:Label ID="lblReportItemContent" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:TextBox ID="txtTo" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" />
<asp:TextBox ID="txtCC" runat="server" />
<evb:GlobalizedLabel ID="lblSubjectEmail" runat="server" />
<asp:TextBox ID="txtSubject" runat="server" />
<evb:GlobalizedLabel ID="lblMessage" runat="server" />
<asp:TextBox ID="txtMessage" runat="server" />
<evb:AutoLabel ID="lblEmailFormat" runat="server" />
<asp:DropDownList ID="drpEmailFormat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpEmailFormat_SelectedIndexChanged" />
<asp:CheckBox ID="chkCharts" runat="server" />
<asp:HiddenField ID="HiddenGuid" runat="server" />
