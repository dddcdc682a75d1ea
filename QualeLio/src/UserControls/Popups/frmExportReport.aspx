<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmExportReport" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<asp:Label ID="InjectScript" runat="server" />
<div>
	<evb:ButtonBarIcon ID="ExportReportButton" runat="server" ResourceIDGlobal="@Export" ImageFile="Export.png" OnClick="ExportButton_Click" />
	<evb:ButtonBarIcon ID="CancelIcon" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="window.close();" />
</div>
<table>
	<tr><td><evb:AutoLabel ID="ExportPrompt" runat="server" Text="@ExportFormat" /></td><td><asp:DropDownList ID="ExportList" runat="server" /></td></tr>
</table>
</form></body></html>
