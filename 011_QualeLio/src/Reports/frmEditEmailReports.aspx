<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditEmailReports" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<evb:ButtonBarIcon ID="NewIcon" runat="server" />
<evb:ButtonBarIcon ID="SendIcon" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
</asp:Content>
