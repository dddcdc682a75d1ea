<%@ Page Language="C#" Inherits="QualeLio.Reports.frmPrintPreview" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<asp:ScriptManager ID="scriptManager" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Timer ID="tmr1" runat="server" />
<asp:Literal ID="litReport" runat="server" />
</form></body></html>
