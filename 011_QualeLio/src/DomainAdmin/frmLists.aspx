<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmLists" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddListImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
</asp:Content>
