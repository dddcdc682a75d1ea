<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopRetrievalList" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddPopRetrievalImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
