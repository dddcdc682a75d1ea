<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSharingPermissions" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAddUser" runat="server" />
<evb:ButtonBarIcon ID="btnAddGroup" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
</asp:Content>
