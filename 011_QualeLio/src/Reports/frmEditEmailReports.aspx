<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditEmailReports" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<evb:ButtonBarIcon ID="NewIcon" runat="server" OnClick="NewIcon_Click" />
<evb:ButtonBarIcon ID="SendIcon" runat="server" OnClick="SendIcon_Click" />
<evb:ButtonBarEditIcon ID="EditIcon" runat="server" OnClick="EditIcon_Click" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" OnClick="DeleteIcon_Click" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
</asp:Content>
