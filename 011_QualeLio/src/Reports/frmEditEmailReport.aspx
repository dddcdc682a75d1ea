<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditEmailReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveIcon" runat="server" OnClick="SaveIcon_Click" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" OnClick="CancelIcon_Click" />
<asp:Panel ID="ReportItem" runat="server" Visible="false"><asp:DropDownList ID="drpReportItem" runat="server" /></asp:Panel>
<asp:Panel ID="UsedReportItem" runat="server" Visible="false"><asp:Label ID="lblUsedItemContent" runat="server" /></asp:Panel>
<asp:TextBox ID="txtTo" runat="server" />
<asp:TextBox ID="txtCC" runat="server" />
<asp:TextBox ID="txtSubject" runat="server" />
<asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" />
<asp:DropDownList ID="drpEmailFormat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpEmailFormat_SelectedIndexChanged" />
<asp:DropDownList ID="drpFrequency" runat="server" />
<asp:CheckBox ID="chkCharts" runat="server" />
</asp:Content>
