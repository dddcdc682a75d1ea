<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditEmailReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveIcon" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveIcon_Click" />
	<evb:ButtonBarIcon ID="CancelIcon" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" OnClick="CancelIcon_Click" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ReportItem" /></td><td><asp:Panel ID="ReportItem" runat="server" Visible="false"><asp:DropDownList ID="drpReportItem" runat="server" /></asp:Panel><asp:Panel ID="UsedReportItem" runat="server" Visible="false"><asp:Label ID="lblUsedItemContent" runat="server" /></asp:Panel></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@To" /></td><td><asp:TextBox ID="txtTo" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@CC" /></td><td><asp:TextBox ID="txtCC" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="txtSubject" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Message" /></td><td><asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="6" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@EmailFormat" /></td><td><asp:DropDownList ID="drpEmailFormat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpEmailFormat_SelectedIndexChanged" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Frequency" /></td><td><asp:DropDownList ID="drpFrequency" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkCharts" runat="server" /></td></tr>
</table>
</asp:Content>
