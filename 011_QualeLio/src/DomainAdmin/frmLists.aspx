<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmLists" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddListImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" runat="server" OnClick="EditIcon_Click" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" OnClick="DeleteIcon_Click" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
</asp:Content>
