<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="ReportItem" Src="~/UserControls/ReportItem.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="SaveImageButton" runat="server" />
<uc:SkinTextImageButton ID="CancelImageButton" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server"><Tabs><rad:Tab ID="Tab1" /><rad:Tab ID="Tab2" /><rad:Tab ID="Tab3" /></Tabs></rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
<rad:PageView ID="Chart1" runat="server"></rad:PageView>
<rad:PageView ID="Chart2" runat="server"></rad:PageView>
<rad:PageView ID="Chart3" runat="server"></rad:PageView>
</rad:RadMultiPage>
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:TextBox ID="txtReportName" runat="server" />
<ascx:ReportItem ID="rc1" runat="server" />
<ascx:ReportItem ID="rc2" runat="server" />
<ascx:ReportItem ID="rc3" runat="server" />
</asp:Content>
