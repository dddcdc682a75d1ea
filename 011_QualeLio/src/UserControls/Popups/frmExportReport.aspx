<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmExportReport" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<asp:Label ID="InjectScript" runat="server" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" />
<evb:ButtonBarIcon ID="ExportReportButton" runat="server" OnClick="ExportButton_Click" />
<evb:AutoLabel ID="ExportPrompt" runat="server" />
<asp:DropDownList ID="ExportList" runat="server" />
</form></body></html>
