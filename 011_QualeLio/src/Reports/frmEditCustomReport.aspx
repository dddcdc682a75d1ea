<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditCustomReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<rad:RadMultiPage ID="MP1" runat="server">
<rad:PageView ID="PV1" runat="server"></rad:PageView>
<rad:PageView ID="PV2" runat="server"></rad:PageView>
</rad:RadMultiPage>
<evb:GlobalizedLabel ID="NameLabel" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<evb:GlobalizedLabel ID="DateRangeLabel" runat="server" />
<asp:DropDownList ID="drpDateRange" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
<evb:ButtonBarIcon ID="SaveIcon" runat="server" OnClick="SaveIcon_Click" />
<evb:ButtonBarIcon ID="AddIcon" runat="server" OnClick="AddIcon_Click" />
<evb:ButtonBarIcon ID="EditIcon" runat="server" OnClick="EditIcon_Click" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" OnClick="DeleteIcon_Click" />
<rad:RadTabStrip ID="TabStrip" runat="server"><Tabs><rad:Tab ID="tabEditCustomReport" /><rad:Tab ID="tabEditReportItems" /></Tabs></rad:RadTabStrip>
</asp:Content>
